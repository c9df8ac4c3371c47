#!/usr/bin/env python3
"""python3 res/gen.py OUTDIR: writes every resource the game reads, from the tables below.

OUTDIR/embed/<name> is embedded by the build as "Bionic.<name>"; OUTDIR/sound/<n>.mid are silent
MIDI files read from disk beside the .exe; OUTDIR/stamp is written last. Readers are in src/:
LE int16 tables (loadBinalyShort, loadShortData), sbyte tables (loadBinaly), sprite records
(createSpriteData), readUTF texts (loadText), fonts (FennefenFont.addFont), indexed PNGs and
palettes (loadPNGWithPalette), maps (loadMap), enemy scripts (Execute).
"""
import os, struct, sys, zlib

OUT = sys.argv[1]
FILES = {}                                      # name -> bytes, written at the end


def put(name, data):
    FILES[name] = bytes(data)


def i16(*v):                                    # little-endian int16 values
    return struct.pack('<%dh' % len(v), *v)


def s8(*v):                                     # signed bytes
    return struct.pack('%db' % len(v), *v)


def rows16(rows):
    return b''.join(i16(*r) for r in rows)


def utf(s):                                     # a readUTF record: u16 BE length + UTF-8
    return struct.pack('>H', len(s.encode())) + s.encode()


# ---------------------------------------------------------------------------------------------
# Font: 5x7 glyphs, one hex number per pixel row (0x10 = leftmost column); rows 7-8 are
# descenders. Widths are the used columns, so the font is proportional.

GLYPHS = {
    'A': '0E 11 11 1F 11 11 11', 'B': '1E 11 11 1E 11 11 1E', 'C': '0E 11 10 10 10 11 0E',
    'D': '1E 11 11 11 11 11 1E', 'E': '1F 10 10 1E 10 10 1F', 'F': '1F 10 10 1E 10 10 10',
    'G': '0E 11 10 17 11 11 0F', 'H': '11 11 11 1F 11 11 11', 'I': '0E 04 04 04 04 04 0E',
    'J': '07 02 02 02 02 12 0C', 'K': '11 12 14 18 14 12 11', 'L': '10 10 10 10 10 10 1F',
    'M': '11 1B 15 15 11 11 11', 'N': '11 11 19 15 13 11 11', 'O': '0E 11 11 11 11 11 0E',
    'P': '1E 11 11 1E 10 10 10', 'Q': '0E 11 11 11 15 12 0D', 'R': '1E 11 11 1E 14 12 11',
    'S': '0F 10 10 0E 01 01 1E', 'T': '1F 04 04 04 04 04 04', 'U': '11 11 11 11 11 11 0E',
    'V': '11 11 11 11 11 0A 04', 'W': '11 11 11 15 15 15 0A', 'X': '11 11 0A 04 0A 11 11',
    'Y': '11 11 0A 04 04 04 04', 'Z': '1F 01 02 04 08 10 1F',
    'a': '00 00 0E 01 0F 11 0F', 'b': '10 10 16 19 11 11 1E', 'c': '00 00 0E 10 10 11 0E',
    'd': '01 01 0D 13 11 11 0F', 'e': '00 00 0E 11 1F 10 0E', 'f': '06 09 08 1C 08 08 08',
    'g': '00 00 0F 11 11 11 0F 01 0E', 'h': '10 10 16 19 11 11 11', 'i': '04 00 0C 04 04 04 0E',
    'j': '02 00 06 02 02 02 02 12 0C', 'k': '10 10 12 14 18 14 12', 'l': '0C 04 04 04 04 04 0E',
    'm': '00 00 1A 15 15 11 11', 'n': '00 00 16 19 11 11 11', 'o': '00 00 0E 11 11 11 0E',
    'p': '00 00 1E 11 11 11 1E 10 10', 'q': '00 00 0F 11 11 11 0F 01 01',
    'r': '00 00 16 19 10 10 10', 's': '00 00 0F 10 0E 01 1E', 't': '08 08 1C 08 08 09 06',
    'u': '00 00 11 11 11 13 0D', 'v': '00 00 11 11 11 0A 04', 'w': '00 00 11 11 15 15 0A',
    'x': '00 00 11 0A 04 0A 11', 'y': '00 00 11 11 11 11 0F 01 0E', 'z': '00 00 1F 02 04 08 1F',
    '0': '0E 11 13 15 19 11 0E', '1': '04 0C 04 04 04 04 0E', '2': '0E 11 01 02 04 08 1F',
    '3': '1F 02 04 02 01 11 0E', '4': '02 06 0A 12 1F 02 02', '5': '1F 10 1E 01 01 11 0E',
    '6': '06 08 10 1E 11 11 0E', '7': '1F 01 02 04 08 08 08', '8': '0E 11 11 0E 11 11 0E',
    '9': '0E 11 11 0F 01 02 0C',
    '!': '04 04 04 04 04 00 04', '"': '0A 0A 0A', '#': '0A 0A 1F 0A 1F 0A 0A',
    '%': '18 19 02 04 08 13 03', '&': '0C 12 14 08 15 12 0D', "'": '04 04 08',
    '(': '02 04 08 08 08 04 02', ')': '08 04 02 02 02 04 08', '*': '00 04 15 0E 15 04',
    '+': '00 04 04 1F 04 04', ',': '00 00 00 00 00 0C 04 08', '-': '00 00 00 1F',
    '.': '00 00 00 00 00 0C 0C', '/': '00 01 02 04 08 10', ':': '00 0C 0C 00 0C 0C',
    ';': '00 0C 0C 00 0C 04 08', '<': '02 04 08 10 08 04 02', '=': '00 00 1F 00 1F',
    '>': '08 04 02 01 02 04 08', '?': '0E 11 01 02 04 00 04', '@': '0E 11 01 0D 15 15 0E',
    '[': '0E 08 08 08 08 08 0E', '\\': '00 10 08 04 02 01', ']': '0E 02 02 02 02 02 0E',
    '^': '04 0A 11', '`': '08 04 02', '{': '02 04 04 08 04 04 02', '|': '04 04 04 04 04 04 04',
    '}': '08 04 04 02 04 04 08', '~': '00 00 08 15 02',
}

# Key icons of the help text (src/BionicWM.Menus.cs runHelp), 9 columns x 11 rows: the direction
# keys as four arrows, the others as the key that does the action, boxed (README key table).
DPAD = '010 038 000 082 193 082 000 038 010'
ICON_KEYS = {'\u2702': 'J', '\u2701': 'U', '\u2700': 'I', '\u26ff': '0', '\u26fe': 'Y',
             '\u26fd': 'K'}                     # fire, grapple, up, crouch, forward, weapon


def rows_of(hexrows):
    return [int(h, 16) for h in hexrows.split()]


def boxed(ch):
    return [0x1FF] + [0x101 | r << 2 for r in [0] + rows_of(GLYPHS[ch]) + [0]] + [0x1FF]


# char -> (rows, columns, top row in the 11-px cell)
MENU_GLYPHS = {c: (rows_of(h), 5, 1) for c, h in GLYPHS.items()}
MENU_GLYPHS['\u2703'] = ([0] + rows_of(DPAD), 9, 0)
MENU_GLYPHS.update({c: (boxed(k), 9, 0) for c, k in ICON_KEYS.items()})


def pixels(rows, ncols):
    """(x, y) of every set pixel, shifted so the leftmost used column is 0; and the width."""
    pts = [(x, y) for y, r in enumerate(rows) for x in range(ncols) if r >> (ncols - 1 - x) & 1]
    x0 = min(x for x, _ in pts)
    return [(x - x0, y) for x, y in pts], max(x for x, _ in pts) - x0 + 1


def fillrect_font(glyphs):
    """Font.fontlib: .bmf = readUTF map + width bytes; .bin = 2-byte offsets (hi*128+lo), then
    records [count][0] + (x<<4|w, y<<4|h) per rect: each run of a row, merged down equal rows."""
    widths, table, body = [], b'', b''
    for rows, ncols, top in glyphs.values():
        pts, w = pixels(rows, ncols)
        runs = []                               # [x, w, y, h]
        for x, y in sorted(pts, key=lambda p: (p[1], p[0])):
            if runs and runs[-1][2] == y + top and runs[-1][0] + runs[-1][1] == x:
                runs[-1][1] += 1
            else:
                runs.append([x, 1, y + top, 1])
        merged = []
        for r in runs:
            up = [m for m in merged if m[:2] == r[:2] and m[2] + m[3] == r[2]]
            if up:
                up[0][3] += 1
            else:
                merged.append(r)
        widths.append(w)
        pos = 2 * len(glyphs) + len(body)
        table += bytes([pos >> 7, pos & 127])
        body += bytes([len(merged), 0] + [b for x, n, y, h in merged
                                          for b in (x << 4 | n, y << 4 | h)])
    return table + body, utf(''.join(glyphs)) + s8(*widths)


# ---------------------------------------------------------------------------------------------
# Images: indexed-colour PNGs of a few flat blocks. Magenta is transparent: the code's colour key
# turns it white on Mono's libgdiplus, so it also gets alpha 0 (tRNS).

MAGENTA = (255, 0, 255)


class Canvas:
    def __init__(self, w, h, bg=MAGENTA):
        self.w, self.h, self.px = w, h, [[bg] * w for _ in range(h)]

    def fill(self, x, y, w, h, col):
        for yy in range(max(y, 0), min(y + h, self.h)):
            for xx in range(max(x, 0), min(x + w, self.w)):
                self.px[yy][xx] = col
        return self

    def frame(self, col, t=1):
        return self.fill(0, 0, self.w, self.h, col).fill(t, t, self.w - 2 * t,
                                                          self.h - 2 * t, MAGENTA)

    def text(self, s, col, x=None, y=None):
        """Draws s with the 5x7 glyphs; centred when x or y is None."""
        glyphs = [pixels(*MENU_GLYPHS[c][:2]) if c != ' ' else ([], 3) for c in s]
        x = (self.w + 1 - sum(w + 1 for _, w in glyphs)) // 2 if x is None else x
        y = (self.h - 7) // 2 if y is None else y
        for pts, w in glyphs:
            for px, py in pts:
                self.fill(x + px, y + py, 1, 1, col)
            x += w + 1
        return self

    def png(self, palette=None):
        palette = palette or sorted({c for r in self.px for c in r}, key=lambda c: c != MAGENTA)
        index = {c: i for i, c in enumerate(palette)}
        raw = b''.join(b'\0' + bytes(index[c] for c in row) for row in self.px)

        def chunk(kind, data):
            return (struct.pack('>I', len(data)) + kind + data +
                    struct.pack('>I', zlib.crc32(kind + data)))
        return (b'\x89PNG\r\n\x1a\n' +
                chunk(b'IHDR', struct.pack('>IIBBBBB', self.w, self.h, 8, 3, 0, 0, 0)) +
                chunk(b'PLTE', bytes(v for c in palette for v in c)) +
                (chunk(b'tRNS', b'\0') if palette[0] == MAGENTA else b'') +
                chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))


def block(w, h, col, label=None, fg=(255, 255, 255)):
    c = Canvas(w, h, col)
    return c.text(label, fg) if label else c


WHITE, BLACK, PALE = (255, 255, 255), (0, 0, 0), (200, 208, 160)
NAVY, DARK, GREY = (16, 24, 56), (40, 48, 40), (128, 128, 128)
BLUE, RED, YELLOW, GREEN = (40, 96, 255), (224, 32, 32), (255, 224, 0), (32, 192, 64)
ORANGE, CYAN, PURPLE, BROWN = (255, 128, 0), (0, 200, 220), (160, 64, 200), (120, 72, 32)

# Sizes come from the layout code: loading.png >= 3 wide, 86.png (the portrait size) >= 19 high,
# image 51 sets the HUD band (14 high) and images 51 + 26 - 2 the top of the play field (30).
IMAGES = {
    'fennefen_logo.png': block(120, 60, ORANGE), 'loading.png': block(30, 10, GREEN),
    'title.png': block(240, 160, NAVY),
    'fennefen_2008.png': block(120, 16, DARK, 'FENNEFEN 2008', PALE),  # shows the cheat's mirror
    'text_bar.png': block(240, 20, DARK), 'gradient.png': block(8, 320, NAVY),
    'pauseBottom.png': block(240, 40, DARK), 'bottom_computers.png': block(240, 24, DARK),
    'm_gradient.png': block(16, 16, NAVY), 'tileTOP.png': block(8, 8, GREY),
    'tileLEFT.png': block(8, 8, GREY), 'TileUpperLeft.png': block(8, 8, PALE),
    '86.png': block(40, 40, BLACK), 'face_heiry.png': block(40, 40, PURPLE),
    'face_leader.png': block(40, 40, BROWN), 'final_scene.png': block(120, 80, NAVY),
    'map.png': block(220, 200, (24, 64, 40)), 'map_bottom.png': block(240, 20, DARK),
    'crosshair.png': Canvas(15, 15).frame(YELLOW, 2),
    'ingame_header.png': block(240, 24, DARK), 'tile_left_ingame.png': block(8, 16, GREY),
    'tile_right_ingame.png': block(8, 16, GREY), 'tile_middle_ingame.png': block(8, 16, DARK),
}
for i in range(3):
    IMAGES['title%d.png' % i] = Canvas(1, 1)
    IMAGES['fuzz%d.png' % (i + 1)] = block(40, 40, (64 + 48 * i,) * 3)
for i, label in enumerate('SELECT NEXT BACK QUIT MENU YES NO GRAPPLE CLIMB'.split()):
    IMAGES['SK_%d.png' % i] = block(44, 14, DARK, label, PALE)
IMAGES['SK_4.png'] = Canvas(61, 14).fill(0, 0, 44, 14, DARK).text('MENU', PALE, 11)  # 17 px right
for name, label in [('Gun', 'FIRE'), ('Gun2', 'AUTO'), ('Vertical_Grapple', 'WIRE'),
                    ('Vertical_Closed', 'HOOK')]:
    IMAGES['touch.SK_%s.png' % name] = block(28, 16, DARK, label, YELLOW)
for i in range(1, 13):
    IMAGES['l_%d.png' % i] = block(16, 16, GREEN, str(i), BLACK)


# Base images 0..83 (loadImage): the player 1-18 and 27-34 (blue; crouching 7-10), ropes 35-43,
# shots 44-47, HUD 49-60 and 67-83, and the world's sprites: 25 and 64 pickups, 61 event point,
# 62 door, 63 explosion, 65 soldier, 66 guard. Others are 1 px and transparent.
def base_image(n):
    if n in (7, 8, 9, 10):
        return block(15, 18, BLUE)
    if n <= 34 and n not in (25, 26):
        return block(15, 30, BLUE)
    if 51 <= n <= 60:                           # digits
        return Canvas(6, 14).text(str(n - 51), WHITE, 0, 3)
    if n in (36, 37, 40, 41):                   # ropes '/' (36, 37) and '\' (40, 41)
        size = 53 if n % 2 else 60
        c = Canvas(size, size)
        for i in range(size - 1):
            c.fill(i, size - 2 - i if n < 39 else i, 2, 2, GREY)
        return c
    return {25: block(18, 16, GREEN), 26: Canvas(1, 18), 35: block(49, 2, GREY),
            38: block(2, 60, GREY), 39: block(2, 90, GREY), 43: block(49, 2, GREY),
            44: block(6, 3, YELLOW), 45: block(6, 3, YELLOW), 46: block(5, 5, RED),
            47: block(5, 5, RED), 49: block(4, 10, RED), 50: block(6, 10, BLUE),
            61: block(15, 30, CYAN), 62: block(15, 30, PURPLE), 63: block(15, 15, ORANGE),
            64: block(18, 16, YELLOW), 65: block(15, 30, RED), 66: block(15, 30, (120, 0, 0)),
            72: Canvas(18, 14).text('EXP', PALE, 0, 3), 73: Canvas(5, 14).text('/', PALE, 0, 3),
            79: Canvas(10, 10).frame(WHITE)}.get(
        n, block(8, 8, (96 + n, 160, 96)) if n >= 67 else Canvas(1, 1))


for n in range(84):
    IMAGES['%d.png' % n] = base_image(n)

# ---------------------------------------------------------------------------------------------
# Texts. all.txt: 188 readUTF strings (ids in src/TextConstants.cs), boot.txt: 18 (ids in
# src/BootConstants.cs). '$' and '\n' break lines; a text must not end with one. The dialog
# texts 1..95 come from the event table below.

TEXT = {
    0: 'The year is unknown. A hostile army has taken over the old research base in the '
       'northern hills and is building a weapon there.$$Our spies are gone. Our radio links '
       'are down. One soldier is left close enough to act.$$You have a rifle and a grappling '
       'wire. Reach every area of the base, destroy its power cores and stop the weapon.'
       '$$Good luck, soldier.',
    96: 'Comms room', 97: 'Mission complete', 98: 'Area select',
    99: 'This area is locked. Clear other areas and find the right equipment first.',
    100: 'ESCAPE! Climb to the top!',           # the monitor beside the soft keys: 2 lines
    101: 'GAME OVER', 102: 'CONTINUE',
    103: 'The weapon is destroyed and the base is falling apart behind you. A helicopter '
         'picks you up at the top of the tower.$$The hills are quiet again.',
    104: 'Thank you for playing!',
    105: 'QUIT', 106: 'BACK', 107: 'CHANGE', 108: 'MENU', 109: 'GRAPPLE', 110: 'NO', 111: 'YES',
    112: 'SELECT', 113: 'CLEAR', 114: 'DONE', 115: 'NEXT',
    116: 'UP', 117: 'DOWN', 118: 'LEFT', 119: 'RIGHT', 120: 'FIRE', 121: 'GRAPPLE',
    122: 'CHANGE WEAPON', 123: 'GRAPPLE UP', 124: 'GRAPPLE FORWARD', 125: 'GRAPPLE CROUCH',
    126: 'FIRE CROUCH', 127: 'DEFAULT KEYS',
    128: 'NEW GAME', 129: 'CONTINUE', 130: 'OPTIONS', 131: 'HELP', 132: 'ABOUT',
    133: 'MORE GAMES', 134: 'QUIT', 135: 'YES', 136: 'NO', 137: 'MENU',
    138: 'VIBRATION: ', 139: 'SOUND: ',          # the sound question drops 139's last 2 chars
    140: 'HOW TO PLAY', 141: 'SAVE', 142: 'ON', 143: 'OFF', 144: 'GAME SAVED',
    145: 'KEY CONFIG', 146: 'LANGUAGE', 147: 'CLEAR DATA', 148: 'AREA', 149: 'CLEARED!',
    150: 'BONUS', 151: 'That key is already used for another action.', 152: 'Swap the keys?',
    153: 'QUIT', 154: 'Do you really want to quit the game?',
    155: 'Leave this area and go back to the map? Progress in this area will be lost.',
    156: 'Delete all saved progress?', 157: 'Set all keys back to the default keys?',
    158: 'Stop the training and go back to the main menu?',
    159: 'RESUME', 160: 'MAIN MENU', 161: 'PAUSE', 162: 'RETREAT', 163: 'AREA MAP',
    164: 'Not enough room to save.', 165: 'NEW ITEM:', 166: 'RESET KEYS', 167: 'MUSIC',
    168: 'EFFECTS', 169: 'The web page could not be opened.',
    170: 'Do you want to play with sound?',
    171: 'PILLS', 172: 'CANNON', 173: 'ROCKETS', 174: 'PENDANT', 175: 'VEST', 176: 'PERMIT',
    177: 'BOOTS', 178: '3-WAY GUN', 179: 'NOTHING',
    180: 'HOW TO PLAY', 181: 'Version ',
    182: 'A side-scrolling action game with a grappling wire.\n\nPROGRAMMING\nThe game team'
         '\n\nGRAPHICS\nThe art team\n\nMUSIC AND SOUND\nThe sound team\n\nLEVEL DESIGN\n'
         'The design team\n\nTESTING\nThe test team',
    183: 'SUPPORT\nQuestions or problems? Write to us and tell us your phone model and the '
         'game version shown above.',
    184: 'E-MAIL', 185: 'KEY', 186: 'UNKNOWN', 187: 'NONE',
}
BOOT = (['LOADING...'] + ['QUIT'] * 5 + ['SELECT'] + ['SELECT LANGUAGE'] * 5 +
        ['A mobile action game'] + ['Please hold the phone upright (portrait).'] * 5)

# Events 0..49 (281.dat) and 50..60 (event_list_tutorial.dat): portrait (-1 none, -2 face_heiry,
# -3 face_leader), trigger (1 Up at the point, 2 near it, 4 no skip), next event (relative) and
# lines, which become text[1+base .. base+count]. In-game dialogs show 2 lines a page.
LEADER, HEIRY, NONE_ = -3, -2, -1
EVENTS = {
    0: (LEADER, 1, 1, ['Welcome, soldier. The enemy holds the research base in the hills.',
                       'Get inside, destroy the power core of every area and stop their '
                       'weapon.']),
    1: (HEIRY, 1, 0, ['I will stay on the radio and guide you.']),
    15: (LEADER, 4, 0, ['Good work. The way to the inner base is open now.']),
    26: (HEIRY, 1, 0, ['The power is down in this part of the base.']),
    28: (LEADER, 4, 0, ['Their leader is beaten! The base will blow up. Get out!']),
    30: (HEIRY, 2, 0, ['The timer is running. Climb!']),
    46: (LEADER, 4, 0, ['You made it out. The weapon is gone for good.']),
    50: (NONE_, 2, 0, ['The wire is hooked. Press Up to climb up to it, or Down to let go.']),
    51: (NONE_, 2, 0, ['Walk with Left and Right. Hold Down to crouch.']),
    52: (NONE_, 2, 0, ['Press U or F1 to throw the grapple up at an angle. It hooks onto '
                       'ledges above you.']),
    53: (NONE_, 2, 0, ['Swing with the wire, then let go to leap to the next ledge.']),
    54: (NONE_, 2, 0, ['Press J to shoot. Some enemies need more than one hit.']),
    55: (NONE_, 2, 0, ['Doors lead on. Stand still in front of the door and press Up.']),
    56: (NONE_, 2, 0, ['Standing shots fly over low targets. Crouch and fire with L.']),
    57: (NONE_, 2, 0, ['That is it. Crouch and shoot the target.']),
    59: (HEIRY, 1, 0, ['First a short training run. Walk right and reach the exit door, then '
                       'stand in front of it and press Up.']),
    60: (HEIRY, 2, 0, ['Over here!']),
}
# stage intros (the first area's event point), events 2..19 without 12 and 15
for e, line in zip([2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 14, 16, 17, 18, 19], [
        'Area 1: the outer fence. Find the power core at the end.', 'Area 2: the supply depot.',
        'Area 3: the tunnels.', 'Area 4: the radar station.',
        'Area 5: the barracks. The core here fires back.',
        'Area 6: a guard blocks the way. Only rockets will move him.',
        'Area 7: the long road through the hangars.', 'Area 8: the motor pool.',
        'Area 9: another guard. Try the 3-way gun on him.', 'Area 10: the power plant.',
        'Area 11: the control tower.', 'Area 12: the heart of the base. Break both generators.',
        'A supply drop. Grab it and walk off the edge to leave.',
        'Another supply drop. Take what you find.', 'Supplies here too. Then head back out.',
        'The last supply drop. Good hunting.']):
    EVENTS[e] = (LEADER if e == 14 else HEIRY, 1, 0, [line])
EVENT_ROWS, base = [], 0
for e in range(61):
    face, trig, nxt, lines = EVENTS.get(e, (NONE_, 1, 0, []))
    EVENT_ROWS.append((base, len(lines), face, trig, nxt, 0, 0))
    TEXT.update({1 + base + k: line for k, line in enumerate(lines)})
    base += len(lines)
assert base <= 95
put('281.dat', rows16(EVENT_ROWS[:50]))
put('event_list_tutorial.dat', rows16(EVENT_ROWS[50:]))
put('all.txt', b''.join(utf(TEXT.get(i, 'Keep moving, soldier.')) for i in range(188)))
put('boot.txt', b''.join(utf(s) for s in BOOT))

# Every character that a text or the code draws must be in the menu font.
assert not {c for s in list(TEXT.values()) + BOOT for c in s} - set(MENU_GLYPHS) - set(' \n$')
FONTLIB_BIN, FONTLIB_BMF = fillrect_font(MENU_GLYPHS)
put('Font.fontlib.bin', FONTLIB_BIN)
put('Font.fontlib.bmf', FONTLIB_BMF)


def title_font():
    """Font.BCTitleFont (bitmap; for upper-cased titles): the capitals, digits and punctuation
    at 2x in 120-px rows of 16 px. Glyph p is cut at its x-offset (sum of widths) mod 120, so a
    filler entry (a private-use char) pads a row where the next glyph would cross the edge."""
    cells, x = [], 0
    for c in [c for c in GLYPHS if not c.islower()]:
        pts, w = pixels(rows_of(GLYPHS[c])[:8], 5)
        if x % 120 + 2 * w + 3 > 120:
            cells.append((chr(0xE000 + len(cells)), 120 - x % 120, []))
            x += 120 - x % 120
        cells.append((c, 2 * w + 3, pts))       # the font's spacing of -1 leaves a 2-px gap
        x += 2 * w + 3
    img, x = Canvas(120, 16 * (x // 120 + 1)), 0
    for c, cw, pts in cells:
        for px, py in pts:
            img.fill(x % 120 + 2 * px, x // 120 * 16 + 2 * py, 2, 2, PALE)
        x += cw
    put('Font.BCTitleFont.png', img.png())
    put('Font.BCTitleFont.bmf', utf(''.join(c[0] for c in cells)) + s8(*[c[1] for c in cells]))


title_font()

# ---------------------------------------------------------------------------------------------
# Tables read once by runLoading (src/BionicWM.ScreenDraw.cs).

put('299.dat', i16(10, 20, 40, 60, 90, 130, 180, 240, 300))     # exp per level; last >= 300
# item_tbl: types 60..76 -> (item_list row, col), so owned pickups are not placed again.
ITEM_CELLS = {61: (1, 1), 66: (0, 4), 68: (3, 1), 74: (2, 1), 75: (2, 2), 76: (2, 3)}
put('302.dat', s8(*[v for t in range(60, 77) for v in ITEM_CELLS.get(t, (3, 4))]))
# pl_img_offset: draw offset of each player image (15x30 standing, 15x18 crouching).
put('283.dat', s8(*[v for n in range(84) for v in ((-7, 12) if 7 <= n <= 10 else (-7, 0))]))
# pl_swing / pl_roll: wire image, player image, dx, dy (% of the wire length, about the rope in
# px), -, extra dy, facing, frames held. Rows 0-6 swing from the right of the hook to its left
# facing left, rows 7-13 back; the rope image leans with the player.
ARC = [(50, 50), (35, 61), (18, 68), (0, 70), (-18, 68), (-35, 61), (-50, 50)]
SWING = s8(*[v for d in (0, 1) for x, y in ARC[::1 - 2 * d]
             for v in (40 if x > 10 else 36 if x < -10 else 38, 15 + d, x, y, 0, -10, d, 2)])
put('284.dat', SWING)
put('285.dat', SWING)
# player_weapon: damage, image left/right, draw dx/dy, pierce, through walls, sound, life.
put('287.dat', s8(*[v for d in (1, 2, 2, 1, 1) for v in (d, 44, 45, -3, -1, 0, 0, 0, 20)]))
put('288.dat', rows16([(1200, 0, 1200, -300, 1200, 300, 1200, 0)] * 5))  # (vx, vy) pairs
put('298.dat', s8(2, 2, 2, 2, 3))                                        # shots at a time


def wire_frames():
    """wire_img_offset_idx (start byte, frames) and wire_img_offset: per throw frame the tip's x,
    y from the player sprite (y 10 = the hand), draw dx, dy, and the region x, y, w, h of the
    rope image back to the hand. Blocks: 0/1 diagonal left/right (images 41/37, 53 px square),
    2/3 forward, 4/5 crouched forward (43/35, 49 px), 6/7 up (39). When it hooks, the code
    scales frame 5 (diagonal), 4 (forward) or 3 (up) to the distance."""
    idx, data = [], []
    for block_no, y0 in enumerate([0, 0, 10, 10, 18, 18, 0, 0]):
        sign = 1 if block_no % 2 else -1
        idx.append((len(data), 6))
        for f in range(6):
            if block_no < 2:
                n = max(8 * f, 2)
                data += [sign * (7 + 8 * f), 10 - 8 * f, -n * (sign > 0), 0,
                         (53 - n) * (sign > 0), 0, n, n]
            elif block_no < 6:
                n = max(10 * f, 2)
                data += [sign * (7 + 10 * f), y0, -n * (sign > 0), -1, 0, 0, n, 3]
            else:
                data += [sign * 3, 10 - 17 * f, -1, 0, 0, 0, 3, max(17 * f, 2)]
    return idx, data


WIRE_IDX, WIRE_FRAMES = wire_frames()
put('295.dat', rows16(WIRE_IDX))
put('294.dat', s8(*WIRE_FRAMES))
put('286.dat', s8(*[0, 46, 47, 0, 0] * 4))                 # enemy shots: -, image L/R, dx, dy
put('289.dat', i16(*[-300, -200, -300, 0, -300, 200] * 3))  # core volleys: 3 x 3 (vx, vy)
put('296.dat', s8(*[(1 - i // 32 * 2) * (100 - abs(100 - i % 32 * 25 // 4)) for i in range(64)]))
put('297.dat', s8(*range(16)))                             # 296/297: for scripts (sine, table)
put('280.dat', i16(0, 0, 0, 0))                            # gene_area: one unused row
put('291.dat', rows16([(0, 0)] * 63))                      # no per-area enemy image changes
put('290.dat', i16(0, 0))
put('293.dat', rows16([(0, 0)] * 84))                      # every type: offsets from byte 0
put('292.dat', s8(*[-7, 0] * 16))                           # 15x30 sprites: feet at the bottom

# enemy_data (279.dat), 18 columns: kind (1 hostile, 2 door, 3 no contact, 4 pickup, 5 event
# point), sprites, image, half-width, height, the same for state 4, life, terrain (1 walls,
# 2 ground), bounce, swing, wire stun, contact hurts, wire passes, no fall, shots bounce, -,
# off-screen. Cores (11) and the boss (77) are drawn as map tiles: the code hides their sprites.
ENEMY_DATA = {
    3: (1, 1, 65, 7, 28, 7, 28, 2, 3, 0, 1, 1, 1, 0, 0, 0, 0, 0),       # walking soldier
    11: (3, 1, 66, 15, 30, 15, 30, 3, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0),    # power core
    12: (5, 1, 61, 7, 30, 7, 30, 0, 0, 0, 0, 0, 0, 1, 1, 1, 0, 0),      # event point
    34: (3, 1, 66, 7, 30, 7, 30, 9, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0),      # guard (areas 15, 18)
    53: (2, 1, 62, 7, 30, 7, 30, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0),      # door
    57: (4, 1, 63, 7, 15, 7, 15, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0),      # EXP drop
    77: (3, 1, 66, 15, 30, 15, 30, 9, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0),    # boss of area 48
}
for t in (61, 66, 68, 69, 74, 75, 76):                                   # pickups
    ENEMY_DATA[t] = (4, 1, 64 if t == 69 else 25, 9, 16, 9, 16) + (0,) * 7 + (1, 0, 0, 0)
put('279.dat', rows16([ENEMY_DATA.get(t, (3, 1, 48) + (0,) * 15) for t in range(84)]))

# Enemy scripts 304..387.dat (type = file - 304): i32 words run by Execute (src/BionicWM.ScriptMapInput.cs);
# codesize (303.dat) gives each opcode's operand count. Registers: 10.. enemy fields (10 alive,
# 13 state, 21 life), 40.. sprite fields (40 visible, 54 x speed), 80.. work.
OPS = {'end': 0, 'cmp': 2, 'jne': 3, 'jeq': 4, 'jlt': 5, 'jle': 6, 'jgt': 7, 'jge': 8,
       'jmp': 16, 'pop': 19, 'add': 20, 'sub': 21, 'push': 24, 'pushr': 25, 'copro': 32}
put('303.dat', s8(0, 0, 2, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 1, 1, 0, 1, 0, 0, 0, 0,
                  1, 1, 0, 0, 0, 0, 0, 0, 2, 0, 0, 0, 0))


def assemble(src):
    """src: op tuples and label strings; jump operands are labels (byte offsets)."""
    labels, pc = {}, 0
    for item in src:
        if isinstance(item, str):
            labels[item] = pc * 4
        else:
            pc += len(item)
    words = [OPS[item[0]] if k == 0 else labels.get(a, a)
             for item in src if not isinstance(item, str) for k, a in enumerate(item)]
    return struct.pack('<%di' % len(words), *words)


def setr(reg, value):
    return [('push', value), ('pop', reg)]


# A soldier walks back and forth (1 px a frame, turning every 40 frames), stands still while
# hurt (state 256, so the code sets state 1 again), keeps the knock-back once its life is gone
# and when down (state 512) drops an EXP pickup (copro 9) and vanishes. It moves its sprite
# through the speed register only. Counters use work register 81: the code rewrites 80 (work[0],
# the state-change flag) after every script run.
WALKER = assemble(
    [('cmp', 13, 512), ('jne', 'alive'), ('copro', 9, 0)] + setr(40, 0) + setr(10, 0) +
    [('end',), 'alive',
     ('cmp', 13, 1), ('jeq', 'walk'), ('cmp', 21, 0), ('jle', 'done')] + setr(54, 0) +
    [('end',), 'walk', ('cmp', 54, 0), ('jne', 'count')] + setr(54, 100) +
    ['count', ('pushr', 81), ('push', 1), ('add',), ('pop', 81), ('cmp', 81, 40),
     ('jlt', 'done')] + setr(81, 0) + [('push', 0), ('pushr', 54), ('sub',), ('pop', 54),
                                       'done', ('end',)])
# An explosion (type 57, state 1024) is the EXP drop of a beaten enemy: a pickup (itemGet gives
# 1 EXP and sets state 512) that stands on the ground for 90 frames, then frees its slot.
EXPLOSION = assemble(setr(49, -7) + setr(50, 15) + [('cmp', 13, 512), ('jeq', 'free'),
                     ('pushr', 81), ('push', 1), ('add',), ('pop', 81), ('cmp', 81, 90),
                     ('jlt', 'done'), 'free'] + setr(81, 0) + setr(40, 0) + setr(10, 0) +
                     ['done', ('end',)])
for t in range(84):
    put('%d.dat' % (304 + t), {3: WALKER, 57: EXPLOSION}.get(t, i16(0, 0)))


# Sprite records (createSpriteData), read unsigned: sprite number + 20 fields (0 draw, 1 kind,
# 2 flags: 2 moves, 8 region; 4 image, 5-8 region, 9-10 offset, 11-12 position).
def sprite(n, **f):
    return i16(n, *[f.get('f%d' % k, 0) for k in range(20)])


# The HUD: a top row at y 0 (digits are 14 high) and a row at y 16 on the tile band; the map
# view (sprites 0..3 show the off-screen buffer) starts at y 30. The code moves the weapon
# cursor (38) to x = 5 + 20 * weapon (KEY_FIRE is 20) and gives each weapon a 16x16 touch box.
HUD = ([(4, 50, 2, 2), (5, 51, 10, 0), (22, 72, 22, 0), (6, 51, 42, 0), (7, 51, 49, 0),
        (8, 51, 56, 0), (23, 73, 63, 0), (9, 51, 69, 0), (10, 51, 76, 0), (11, 51, 83, 0),
        (24, 48, 0, 0), (25, 48, 0, 0), (31, 67, 106, 18), (32, 80, 118, 18), (38, 79, 5, 17)] +
       [(12 + i, 49, 110 + 6 * i, 2) for i in range(10)] +
       [(26 + i, 74 + i, 6 + 20 * i, 18) for i in range(5)] +
       [(33 + i, 75 + i, 130 + 12 * i, 18) for i in range(5)])
put('300.dat', b''.join([sprite(n, f0=1, f1=3, f2=8, f12=30) for n in range(4)] +
                        [sprite(n, f4=img, f11=x, f12=y) for n, img, x, y in HUD]))
put('277.dat', b''.join([sprite(n, f2=2, f4=46) for n in range(80, 91)] +
                        [sprite(91, f2=8, f4=39), sprite(92, f2=2, f4=2)]))
put('265.dat', b''.join(sprite(n, f2=2) for n in range(40, 80)))

# ---------------------------------------------------------------------------------------------
# World. Tiles: collision nibble << 12 | bank << 8 | tile. The tile sheet 223.png is 8-bit
# indexed, 16 tiles of 15x15 a row; pal<N>.dat = [0][N] + N RGB + CRC-32 of "PLTE" + RGB, and
# the sheet's PLTE has exactly N entries, so each palette recolours it.
AIR, GROUND, CORE_T = 0x0000, 0x2001, 0x0002
PALETTES = [                                    # sky, ground, core, -
    [(16, 24, 56), (120, 88, 48), (200, 40, 40), (90, 90, 110)],
    [(40, 16, 40), (96, 96, 112), (220, 60, 20), (120, 80, 120)],
    [(8, 40, 32), (72, 120, 56), (240, 80, 80), (70, 110, 90)],
    [(48, 40, 16), (140, 120, 80), (255, 40, 120), (130, 110, 70)],
]
sheet = Canvas(240, 15, PALETTES[0][0])
for t in range(1, 4):
    sheet.fill(15 * t, 0, 15, 15, PALETTES[0][t])
put('223.png', sheet.fill(15, 0, 15, 1, PALETTES[0][0]).png(PALETTES[0]))
for n, pal in enumerate(PALETTES):
    rgb = bytes(v for c in pal for v in c)
    put('pal%d.dat' % n, bytes([0, len(pal)]) + rgb + struct.pack('>I', zlib.crc32(b'PLTE' + rgb)))


def grid(w, h, floor, ledges=()):
    """A map as grid[x][y]: ground from row `floor` down and ledges (x0, x1, row)."""
    g = [[GROUND if y >= floor else AIR for y in range(h)] for _ in range(w)]
    for x0, x1, y in ledges:
        for x in range(x0, x1 + 1):
            g[x][y] = GROUND
    return g


def map_le(g, pal):
    """<n>.map: W, H (u16), banks 1,0,3,2 and palettes 1,0,3,2 (bytes), flag, rows of words."""
    w, h = len(g), len(g[0])
    return (struct.pack('<HH', w, h) + bytes([0, 0, 0, 0, 0, pal, 0, 0]) + i16(0) +
            b''.join(i16(g[x][y]) for y in range(h) for x in range(w)))


def map_be(g, pal):
    """tutorial.map: W, H, banks 0-3, palettes 0-3, flag (signed bytes), columns of BE words."""
    w, h = len(g), len(g[0])
    return (bytes([w, h, 0, 255, 255, 255, pal, 255, 255, 255, 0]) +
            b''.join(struct.pack('>H', g[x][y]) for x in range(w) for y in range(h)))


# Maps <kind + 10 * palette>.map, 48 tiles wide, ground from row 12 (feet at y 180), ledges at
# row 8 to grapple. Kinds: 1 plain, exit door at column 44, a pit behind the start (columns 0-1:
# falling in costs a life); 2 a core or boss at columns 42-43; 3 (area 40) 46 rows deep with a
# shaft at columns 44-47 (falling past row 42 leads to area 45), door at 38; 4 a tower of ledges
# at rows 8, 4 and 1, columns 18-24 (grapple up and climb to the top, which the code checks in
# areas 45 and 49), door at 8.
FLOOR, LEDGES, CORE_X = 12, [(12, 16, 8), (18, 24, 8), (28, 31, 8)], 42
DOOR_AT = {1: 44, 2: 44, 3: 38, 4: 8}


def map_grid(kind):
    h = 46 if kind == 3 else 14
    g = grid(48, h, FLOOR, LEDGES + [(18, 24, 4), (18, 24, 1)] * (kind == 4))
    for x in range(48):
        for y in range(h):
            if kind == 2 and x in (CORE_X, CORE_X + 1) and y in (10, 11):
                g[x][y] = CORE_T
            if kind == 3 and x >= 44 and y >= FLOOR or kind == 1 and x < 2:
                g[x][y] = AIR
    return g


for kind in (1, 2, 3, 4):
    for pal in range(len(PALETTES)):
        put('%d.map' % (kind + 10 * pal), map_le(map_grid(kind), pal))
# The tutorial (area 0 while training): 80 x 36, walk on row 28 (the hint zones in gameMain),
# a ledge to grapple, then a drop to row 33 and the exit door.
put('tutorial.map', map_be(grid(80, 36, 33, [(0, 57, y) for y in range(28, 33)] +
                                [(20, 26, 24)]), 1))
IMAGE_LIST = 189                                # every area: an empty image list (189.dat)
put('%d.dat' % IMAGE_LIST, b'')

# Stages -> areas (the code's stage_no_map). Each area's enemy set is <126+area>.dat.
STAGE_AREAS = {1: [0, 1, 2], 2: [9, 10], 3: [11, 12, 13, 14], 4: [3, 4, 5], 5: [6, 7, 8],
               6: [15, 16, 17], 7: [20, 21, 22, 23, 24, 33], 8: [34, 35], 9: [18, 19],
               10: [36, 37], 11: [38, 39], 12: list(range(40, 50)), 13: [51, 52, 53],
               14: [54, 55, 56], 15: [57, 58, 59], 16: [60, 61, 62]}
INTRO_EVENT = dict(zip(range(1, 17), sorted(e for e in EVENTS if 1 < e < 20 and e != 15)))
BONUS_ITEMS = {13: [68], 14: [74], 15: [61, 75], 16: [66, 76]}   # pickups (item_tbl cells)
SOUND_IDS = {0, 4, 5, 6, 7, 8}                  # 0: the tutorial keeps only [0] of 51.dat


def enemy(t, col, state=1, spawn=0, dist=0, event=0):
    return (t, state, col * 15 + 7, FLOOR * 15, 0, spawn, dist, event, 0)


def area(a, stage, kind, exit_to=None, rows=(), doors=()):
    """<a>.dat (image list, map, -, -, music), <63+a>.dat door rows (row 0 the start, extra
    arrival rows, the exit door last) and <126+a>.dat enemy set: two soldiers, a health pickup,
    `rows`, and the exit door, put before a last core or boss (those write to the two rows
    after them, which are explosion rows). exit_to = (area, door row)."""
    music = 10 + (kind == 2)
    SOUND_IDS.add(music)
    put('%d.dat' % a, i16(IMAGE_LIST, kind + 10 * (stage % len(PALETTES)), 0, 0, music))
    door_x = DOOR_AT[kind]
    arrive = [(0, a, 0, x, FLOOR, max(0, min(x - 8, 32)), 0, 126 + a, 0)
              for x in [3] + list(doors)]
    body = [enemy(3, 22), enemy(3, 34), enemy(69, 10, 1024)] + list(rows)
    if exit_to:
        arrive.append((2,) + exit_to + (door_x, FLOOR, min(door_x - 8, 32), 0, 126 + a, 0))
        body.insert(len(body) - (body[-1][0] in (11, 77)), enemy(53, door_x, len(arrive) - 1))
    put('%d.dat' % (63 + a), rows16(arrive))
    put('%d.dat' % (126 + a), rows16(body))


CORE = enemy(11, CORE_X + 1)
for stage, areas in STAGE_AREAS.items():
    for k, a in enumerate(areas):
        last = k + 1 == len(areas)
        intro = [enemy(12, 6, event=INTRO_EVENT[stage])] if k == 0 else []
        if stage >= 13:                         # bonus: walk off the first area's edge to leave
            area(a, stage, 1, (areas[0] if last else areas[k + 1], 0), intro + [
                enemy(t, 16 + 3 * i, 1024) for i, t in enumerate(BONUS_ITEMS[stage]) if last])
        elif stage < 12:                        # guards: beaten only by weapon 2 / 3
            area(a, stage, 2 if last else 1, None if last else (areas[k + 1], 0),
                 intro + [enemy(34, 40)] * (a in (15, 18)) + [CORE] * last)
for a in [25, 26, 27, 28, 29, 30, 31, 32, 50]:  # areas no stage uses: one-area stages
    area(a, 0, 2, rows=[CORE])
# Stage 12: 40 -> 41 -> 42 (core 1; its exit opens once the core is broken) -> 43 -> 44 (exit
# opens once enemy row 1 is gone) -> 45 (its top leads back to 40's row 4) -> 46 (core 2) -> 47
# -> 48 (boss type 77: event 28, then area 49 with the timer) -> 49 (climb to the top: the end).
area(40, 12, 3, (41, 0), [enemy(12, 6, event=INTRO_EVENT[12])], doors=[3, 3, 3, 10])
for a, kind, rows in [(41, 1, []), (42, 2, [CORE]), (43, 1, []), (44, 1, []), (45, 4, []),
                      (46, 2, [CORE]), (47, 1, [])]:
    area(a, 12, kind, (a + 1, 0), rows)
area(48, 12, 2, rows=[enemy(77, CORE_X + 1)])
area(49, 12, 4, rows=[enemy(12, 4, event=30, dist=200)])

# Tutorial: 51.dat gives the image list; door_tutorial.dat the start; enemy_set_tutorial.dat a
# soldier, a health pickup and the exit door (row 2, life 0, so the code's row-2 check is off).
put('51.dat', i16(IMAGE_LIST, 1, 0, 0, 10))
put('door_tutorial.dat', i16(0, 0, 0, 3, 28, 0, 18, 126, 0))
put('enemy_set_tutorial.dat', rows16([(3, 1, 600, 420, 0, 0, 0, 0, 0),
                                      (69, 1024, 510, 420, 0, 0, 0, 0, 0),
                                      (53, 0, 76 * 15 + 7, 495, 0, 0, 0, 0, 0)]))
put('reverse_list.dat', b'')

# Stage map: stages on a 5 x 4 grid, 40 px apart around the screen centre; neighbours by grid
# adjacency; clear rewards (item_list row, col). With the pickups of the bonus stages this lets
# every lock of runStageSelect (src/BionicWM.Screens.cs) open: 13 gives [3][1] for 2, 14 [2][1] for 3,
# 4 [3][2] for 15, 6 [2][2] for 7, 16 [2][3] for 10; 12 needs 10 and 11 cleared.
GRID = [[0, 1, 13, 2, 14], [None, 3, 4, 5, 6], [None, 7, 8, 9, 16], [None, 10, 11, 12, 15]]
POS = {s: (c, r) for r, line in enumerate(GRID) for c, s in enumerate(line) if s is not None}
REWARD = {1: (3, 0), 2: (0, 1), 3: (0, 2), 4: (3, 2), 6: (2, 2), 7: (3, 3), 8: (0, 3),
          11: (1, 2)}


def at(c, r):
    return GRID[r][c] if 0 <= r < 4 and 0 <= c < 5 and GRID[r][c] is not None else -1


# Stages 13-16 sit on the code's fixed touch boxes (drawStageSelect, src/BionicWM.ScreenDraw.cs: 16 px,
# top-left 13,57 / 71,41 / 119,116 / 100,38); stage 1 moves up off the box of 14.
AT_PX = {1: (70, 20), 13: (21, 65), 14: (79, 49), 15: (127, 124), 16: (108, 46)}


def centre(s):                                  # in map.png (220 x 200)
    return AT_PX.get(s) or (30 + 40 * POS[s][0], 40 + 40 * POS[s][1])


put('273.dat', s8(*[STAGE_AREAS[s][0] if s else 0 for s in range(17)]))
put('274.dat', s8(*[v for s in range(17) for c, r in [POS[s]]
                    for v in (at(c, r - 1), at(c + 1, r), at(c, r + 1), at(c - 1, r))]))
put('move_cur_pos.dat', rows16([(x - 110, y - 100) for x, y in map(centre, range(17))]))
# level icons l_1..l_12 (rows 1..12): top-left in map.png, stored minus 127
put('level_icon_postion.dat', rows16([(-127, -127)] + [
    (x - 135, y - 135) for x, y in map(centre, range(1, 13))]))
put('270.dat', s8(*[v for s in range(17) for v in ((0,) + REWARD[s] if s in REWARD
                                                     else (-1, 0, 0))]))
for s in POS:                                   # the map image: a numbered square a stage
    x, y = centre(s)
    IMAGES['map.png'].fill(x - 8, y - 8, 16, 16, (80, 120, 90)).text(str(s), BLACK,
                                                                     x - 2 - 3 * (s > 9), y - 3)
for name, img in IMAGES.items():
    put(name, img.png())

# Sounds: silent format-0 MIDI, 480 ticks a quarter, tempo 500000 us, end after 1920 ticks (2 s).
TRACK = b'\x00\xff\x51\x03\x07\xa1\x20' + b'\x8f\x00\xff\x2f\x00'  # tempo; 1920 ticks on: end
MIDI = (b'MThd' + struct.pack('>IHHH', 6, 0, 1, 480) + b'MTrk' + struct.pack('>I', len(TRACK)) +
        TRACK)
for sub in ('embed', 'sound'):
    os.makedirs(os.path.join(OUT, sub), exist_ok=True)
for name, data in sorted(FILES.items()):
    with open(os.path.join(OUT, 'embed', name), 'wb') as f:
        f.write(data)
for n in sorted(SOUND_IDS):
    with open(os.path.join(OUT, 'sound', '%d.mid' % n), 'wb') as f:
        f.write(MIDI)
with open(os.path.join(OUT, 'stamp'), 'w') as f:
    f.write('%d files\n' % len(FILES))

/*
 * Runs the game's screens outside play: the event briefing dialog, the stage-select map, the
 * ending, key configuration, game over, the scrolling prologue and a debug menu, plus a
 * millisecond timer. Each screen method handles one frame. It switches on gameSubState, reads
 * triggered keys, changes shared fields of the partial class and hands control on by assigning
 * gameState and gameSubState. The briefing and the ending share the dialog paging fields
 * (dialogStr, dialogScrollIndex, dialogMaxLines, dialogTotalLines, dialogNext) and the counters i0
 * and runCounter. prevGameState and prevGameSubState hold the screen to return to. Screen images
 * load on entry and are set to null before CollectGarbage on exit.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Bionic {
public
partial class BionicWM : Form, PlayerListener {

    /// <summary>
    /// Shows one event's text one page at a time. Substate 10 shows the title, 11 builds the text
    /// of event event_no, and 12 lays out, pages and finishes the event. The columns of event_list
    /// used are [0] text base index, [1] text count, [2] portrait id, [3] skip mode, [4] offset to
    /// a chained event and [6] a seen mark.
    /// </summary>
    private void runBrief() {
        switch (gameSubState) {
        default:
            return;

        // Clears all dialog layout state so the first frame of substate 12 computes it again from
        // scratch. lastDialogImageId -1 forces the next portrait to load.
        case 10:
            offSprite();
            dialogStr = "";
            dialogMaxLines = 0;
            dialogTotalLines = 0;
            dialogScrollIndex = 0;
            dialogTextWidth = 0;
            dialogHeight = 0;
            dialogNext = false;
            dialogImage = null;
            lastDialogImageId = -1;
            String str = (text[96] + "...").ToUpper();
            // runCounter is not advanced here, so this waits for it to reach the last index of the
            // title string modulo its length. With a 10-character title the screen moves on when
            // runCounter % 10 == 9.
            if (runCounter % str.Length >= str.Length - 1) {
                gameState = 4;
                gameSubState = 11;
            }
            // Confirm, select or soft key 1 skip the title wait. Clearing the SOFT1 bit in
            // iKeyState uses up the press so it cannot also page the dialog.
            if (BionicWM.isTrgPressed(key_fire) || BionicWM.isTrgPressed(Key_SEL) || BionicWM.isTrgPressed(BionicWM.Key_SOFT1)) {
                gameState = 4;
                gameSubState = 11;
                BionicWM.iKeyState &= ~Key_SOFT1;
                return;
            }
            break;

        case 11:
            // Joins text entries into one string, each followed by a space. For base 20 and count
            // 3 the result is text[21] + " " + text[22] + " " + text[23] + " ".
            i1 = event_list[(int) event_no][1];
            dialogStr = "";
            dialogScrollIndex = 0;
            i0 = 0;
            while (i0 < i1) {
                dialogStr += text[1 + event_list[(int) event_no][0] + i0] + " ";
                i0++;
            }
            if (event_no == 12) {
                dialogStr = readTaggedString(dialogStr);
            }
            // i0 counts the text entries already shown for this event and starts at zero for every
            // event, including chained ones.
            i0 = 0;
            gameSubState = 12;
            return;

        case 12:
            // Changes the door state for certain area and door pairs whenever an event is shown.
            // In areas 22 and 23 the bits 2 and 4 are added only when door_open is already
            // non-zero. When bits 1, 2 and 4 are all set (value 7) the state is cleared. For
            // example 1 becomes 3 in area 22, then 7 in area 23, and so 0.
            if (area_no == 0 && door_no == 1) {
                door_open = 0;
            }
            if (area_no == 9 && door_no == 1) {
                door_open = 0;
            }
            if (area_no == 22 && door_no == 3 && door_open != 0) {
                door_open |= 2;
                if (door_open == 7) {
                    door_open = 0;
                }
            }
            if (area_no == 23 && door_no == 2 && door_open != 0) {
                door_open |= 4;
                if (door_open == 7) {
                    door_open = 0;
                }
            }
            // Once i0 has passed the event's text count the event is over. That happens on the
            // frame after a confirm adds the count to i0.
            if (event_list[(int) event_no][1] <= i0) {
                // A non-zero offset in column 4 chains to another event: the current one is marked
                // in column 6, event_no moves by the offset and substate 11 rebuilds the text.
                if (event_list[(int) event_no][4] != 0) {
                    event_list[(int) event_no][6] = 1;
                    event_no += event_list[(int) event_no][4];
                    gameSubState = 11;
                    return;
                }
                // Event 59 starts play in area 0. Event 1 either runs event 59 first when in the
                // tutorial or goes to stage select. Any other event returns to the saved screen.
                // The fuzz frames are dropped in every case.
                if (event_no == 59) {
                    area_no = 0;
                    door_no = 0;
                    door_open = 1;
                    player_hp = player_next_exp + 2;
                    gameState = 2;
                    gameSubState = 0;
                }
                else if (event_no == 1) {
                    if (tutorial) {
                        gameState = 4;
                        gameSubState = 10;
                        event_no = 59;
                        runCounter = 0;
                    }
                    else {
                        gameState = 3;
                        gameSubState = 0;
                    }
                }
                else {
                    gameState = prevGameState;
                    gameSubState = prevGameSubState;
                }
                fuzzImages = null;
                return;
            }
            // Portrait id -1 means no portrait and shows fuzz frames instead. -2 and -3 pick
            // preloaded extra images. Any other id loads "<id>.png", only when it differs from the
            // cached id or nothing is loaded.
            if (event_list[(int) event_no][2] != -1) {
                if (event_list[(int) event_no][2] == -2) {
                    lastDialogImageId = -2;
                    dialogImage = image_extra[0];
                }
                else if (event_list[(int) event_no][2] == -3) {
                    lastDialogImageId = -3;
                    dialogImage = image_extra[1];
                }
                else if (dialogImage == null || event_list[(int) event_no][2] != lastDialogImageId) {
                    // If loading fails, dialogImage stays null and lastDialogImageId is unchanged,
                    // so the load is tried again on the next frame.
                    dialogImage = null;
                    try {
                        dialogImage = BionicWM.createImageFromResource(event_list[(int) event_no][2] + ".png");
                        lastDialogImageId = event_list[(int) event_no][2];
                    }
                    catch (Exception ex) {
                        BionicWM.print("Failed to load dialog image: " + ex);
                    }
                }
            }
            else {
                spr[112][0] = 0;
                dialogImage = null;
                lastDialogImageId = -1;
                // All three fuzz frames load once per event and are kept until the event ends. A
                // failure partway leaves later entries of the array null.
                if (fuzzImages == null) {
                    try {
                        fuzzImages = new CCImage[3];
                        fuzzImages[0] = BionicWM.createImageFromResource("fuzz1.png");
                        fuzzImages[1] = BionicWM.createImageFromResource("fuzz2.png");
                        fuzzImages[2] = BionicWM.createImageFromResource("fuzz3.png");
                    }
                    catch (Exception ex) {
                        BionicWM.print("error loading images: " + ex);
                    }
                }
            }
            // Height left for text: the screen minus a 50-pixel margin, the wrapped title lines at
            // title font height plus 2, the portrait height, two top tiles, the bottom bar and 9
            // pixels of padding. The result is cut to short.
            int height = commBottom == null ? 0 : commBottom.Height;
            dialogTextWidth = (short) (scr_width - monTileLeft.Width * 2);
            String[] lines = gameFont.splitString(dialogStr, dialogTextWidth, FONT_MENU_FONT);
            dialogHeight = (short) (scr_height - (50 + (gameFont.getHeight(FONT_TITLE_FONT) + 2) * gameFont.splitString((text[96] + "...").ToUpper(), scr_width, FONT_TITLE_FONT).Length + imageHeight + monTileTop.Height * 2 + height + 2 + 5 + 2));
            // Whole lines that fit on a page, each line being the menu font height plus 2. With
            // dialogHeight 200 and a 14-pixel font that is 200 / 16 = 12 lines.
            dialogMaxLines = (sbyte) (dialogHeight / (gameFont.getHeight(FONT_MENU_FONT) + 2));
            dialogTotalLines = (sbyte) lines.Length;
            if (BionicWM.isTrgPressed(key_fire) || BionicWM.isTrgPressed(Key_SEL) || BionicWM.isTrgPressed(BionicWM.Key_SOFT1) || BionicWM.isTrgPressed(Key_DOWN)) {
                // If the text fits on one page, or the last page was already reached, confirm adds
                // the text count to i0 so the next frame ends the event.
                if (dialogNext || dialogMaxLines >= dialogTotalLines) {
                    i0 += event_list[(int) event_no][1];
                    gameSubState = 12;
                    dialogNext = false;
                    return;
                }
                // Pages keep one line of overlap, so the index moves by maxLines - 1, or by 1 when
                // a page holds one line. With 12 lines per page and 30 in total the index goes 0,
                // 11, 22. Since 22 >= 18, dialogNext is set and the next press ends the event.
                if (dialogMaxLines == 1) {
                    dialogScrollIndex++;
                }
                else {
                    dialogScrollIndex += (sbyte) (dialogMaxLines - 1);
                }
                if (dialogScrollIndex >= dialogTotalLines - dialogMaxLines) {
                    dialogNext = true;
                }
                BionicWM.iKeyState &= ~Key_SOFT1;
            }
            // A skip mode of 4 hides the soft-key-2 label and does not allow leaving the event
            // early.
            if (event_list[(int) event_no][3] == 4) {
                setSoftLabel(2, -1);
                return;
            }
            setSoftLabel(2, 2);
            // Soft key 2 leaves the event and returns to the saved screen without running any
            // chained event.
            if (BionicWM.isTrgPressed(BionicWM.Key_SOFT2)) {
                gameState = prevGameState;
                gameSubState = prevGameSubState;
                playSound(8);
                BionicWM.iKeyState &= ~Key_SOFT2;
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Shows the world map and moves a crosshair between stages. Substate 0 loads assets and
    /// tables, 1 pauses, 2 places the cursor and starts music, 3 handles movement and choice, and 4
    /// shows a locked-stage pause.
    /// </summary>
    private void runStageSelect() {
        switch (gameSubState) {
        default:
            return;

        case 0:
            // Frees title and in-game images and leaves tutorial mode before loading the map
            // assets.
            offSprite();
            titleImage = null;
            titleLogo = null;
            titleAnim = null;
            inGameHeader = null;
            inGameTileLeft = null;
            inGameTileRight = null;
            inGameTileMiddle = null;
            tutorial = false;
            CollectGarbage();
            // Each asset loads only if it is still null. All loads share one try block, so a
            // failure skips the assets after it, and they are tried again the next time this
            // substate runs. Level images are l_1.png through l_12.png.
            try {
                if (mapImage == null) {
                    mapImage = BionicWM.createImageFromResource("map.png");
                }
                if (cursorImage == null) {
                    cursorImage = BionicWM.createImageFromResource("crosshair.png");
                }
                if (mapBottom == null) {
                    mapBottom = BionicWM.createImageFromResource("map_bottom.png");
                }
                if (levelImg == null) {
                    levelImg = new CCImage[12];
                    for (int level = 0; level < levelImg.Length; level++) {
                        levelImg[level] = BionicWM.createImageFromResource("l_" + (level + 1) + ".png");
                    }
                }
            }
            catch (Exception ex) {
                BionicWM.print("LI: " + ex);
            }
            move_cur_pos = loadShortData("move_cur_pos.dat", 2);
            // Cursor offsets are scaled by scale / 100. With scale fixed at 100 every offset stays
            // unchanged.
            int scale;
            scale = 100;
            for (int stage = 0; stage < move_cur_pos.Length; stage++) {
                for (int axis = 0; axis < move_cur_pos[stage].Length; axis++) {
                    move_cur_pos[stage][axis] = (short) (move_cur_pos[stage][axis] * scale / 100);
                }
            }
            stage_start = spdLoadData("biob", 273);
            // move_list has one row per stage holding the neighbour stage for up, right, down and
            // left, where -1 means no neighbour.
            move_list = loadBinaly(274, 4);
            gameState = 3;
            gameSubState = 1;
            return;

        case 1:
            waiting(100);
            gameState = 3;
            gameSubState = 2;
            return;

        case 2:
            // Cursor positions are offsets from the screen centre. Setting both the target and the
            // cursor makes the cursor start at rest on the current stage.
            moveToX = (short) (scr_width / 2 + move_cur_pos[BionicWM.stage_no][0]);
            moveToY = (short) (scr_height / 2 + move_cur_pos[BionicWM.stage_no][1]);
            cursorX = (short) (scr_width / 2 + move_cur_pos[BionicWM.stage_no][0]);
            cursorY = (short) (scr_height / 2 + move_cur_pos[BionicWM.stage_no][1]);
            this.playBGM(5);
            gameSubState = 3;
            return;

        case 3:
            target = -1;
            // Direction input counts only when the cursor is at rest. If several directions are
            // pressed in one frame, the last check wins, so left overrides down, right and up.
            if (cursorX == moveToX && cursorY == moveToY) {
                if (BionicWM.isTrgPressed(Key_UP) || BionicWM.isPadPressed(key_up)) {
                    if (move_list[BionicWM.stage_no][0] != -1) {
                        target = move_list[BionicWM.stage_no][0];
                    }
                }
                if (BionicWM.isTrgPressed(Key_RIGHT) || BionicWM.isPadPressed(key_right)) {
                    if (move_list[BionicWM.stage_no][1] != -1) {
                        target = move_list[BionicWM.stage_no][1];
                    }
                }
                if (BionicWM.isTrgPressed(Key_DOWN) || BionicWM.isPadPressed(key_down)) {
                    if (move_list[BionicWM.stage_no][2] != -1) {
                        target = move_list[BionicWM.stage_no][2];
                    }
                }
                if (BionicWM.isTrgPressed(Key_LEFT) || BionicWM.isPadPressed(key_left)) {
                    if (move_list[BionicWM.stage_no][3] != -1) {
                        target = move_list[BionicWM.stage_no][3];
                    }
                }
            }
            // Some stages need items or cleared stages (bit 0 of stage_flg) before they can be
            // entered. A locked target leaves stage_no as it is and shows the lock for three
            // seconds in substate 4.
            if (target != -1) {
                if (target == 2 && item_list[3][1] == 0) {
                    gameSubState = 4;
                    inTime = Environment.TickCount;
                    runCounter = 0;
                    return;
                }
                if (target == 3 && item_list[2][1] == 0) {
                    gameSubState = 4;
                    inTime = Environment.TickCount;
                    runCounter = 0;
                    return;
                }
                if (target == 15 && item_list[3][2] == 0) {
                    gameSubState = 4;
                    inTime = Environment.TickCount;
                    runCounter = 0;
                    return;
                }
                if (target == 7) {
                    if ((stage_flg[5] & 1) == 0 || item_list[2][2] == 0) {
                        gameSubState = 4;
                        inTime = Environment.TickCount;
                        runCounter = 0;
                        return;
                    }
                }
                if (target == 10) {
                    if ((stage_flg[9] & 1) == 0 || item_list[2][3] == 0) {
                        gameSubState = 4;
                        inTime = Environment.TickCount;
                        runCounter = 0;
                        return;
                    }
                }
                if (target == 12) {
                    if ((BionicWM.stage_flg[10] & 1) == 0 || (BionicWM.stage_flg[11] & 1) == 0) {
                        gameSubState = 4;
                        inTime = Environment.TickCount;
                        runCounter = 0;
                        return;
                    }
                }
                BionicWM.stage_no = target;
            }
            // The cursor moves toward the target by cursorSpeed on each axis per frame and snaps
            // once it is within one step. With x = 100, target 130 and speed 8 it goes 108, 116,
            // 124, then snaps to 130 because 124 is not below 122.
            moveToX = (short) (scr_width / 2 + move_cur_pos[BionicWM.stage_no][0]);
            moveToY = (short) (scr_height / 2 + move_cur_pos[BionicWM.stage_no][1]);
            if (cursorX < moveToX - cursorSpeed) {
                cursorX += cursorSpeed;
            }
            else if (cursorX > moveToX + cursorSpeed) {
                cursorX -= cursorSpeed;
            }
            else {
                cursorX = moveToX;
            }
            if (cursorY < moveToY - cursorSpeed) {
                cursorY += cursorSpeed;
            }
            else if (cursorY > moveToY + cursorSpeed) {
                cursorY -= cursorSpeed;
            }
            else {
                cursorY = moveToY;
            }
            if (isTrgPressed(Key_SEL) || isTrgPressed(key_fire)) {
                if (BionicWM.stage_no != 0) {
                    explode = false;
                    // For stage 12, if area_no is still 47–49 it is kept and a 60-unit limit is
                    // set instead of using the stage's start area.
                    if (BionicWM.stage_no == 12 && area_no >= 47 && area_no <= 49) {
                        BionicWM.limit_time = 60;
                        BionicWM.limit_cnt = 1;
                    }
                    else {
                        BionicWM.area_no = BionicWM.stage_start[BionicWM.stage_no];
                    }
                    BionicWM.door_no = 0;
                    BionicWM.door_open = 1;
                    // The protection count starts from item_list[1][0], becomes 3 if
                    // item_list[1][1] is held and 5 if item_list[1][2] is held. The later check
                    // wins.
                    BionicWM.protect_cnt = BionicWM.item_list[1][0];
                    if (BionicWM.item_list[1][1] != 0) {
                        BionicWM.protect_cnt = 3;
                    }
                    if (BionicWM.item_list[1][2] != 0) {
                        BionicWM.protect_cnt = 5;
                    }
                    BionicWM.kusuri_use = 0;
                    BionicWM.core_break[0] = 0;
                    BionicWM.core_break[1] = 0;
                    BionicWM.player_hp = BionicWM.player_next_exp + 2;
                    // Map assets are dropped before play starts. Substate 0 reloads them on the
                    // next visit.
                    mapImage = null;
                    cursorImage = null;
                    mapBottom = null;
                    levelImg = null;
                    CollectGarbage();
                    stopAllSound();
                    playSound(8);
                    gameState = 2;
                    gameSubState = 0;
                    return;
                }
                else {
                    // Stage 0 starts the tutorial in area 0. This branch does not return, so the
                    // soft-key-2 check below still runs this frame.
                    tutorial = true;
                    area_no = 0;
                    door_no = 0;
                    door_open = 1;
                    player_hp = player_next_exp + 2;
                    gameState = 2;
                    gameSubState = 0;
                }
            }
            // Opens the options screen. The return point is substate 0, so coming back reloads the
            // map and its tables.
            if (isTrgPressed(Key_SOFT2)) {
                prevGameState = gameState;
                prevGameSubState = 0;
                gameState = 12;
                gameSubState = 0;
                optionsLastIndex = 0;
                stopAllSound();
                playSound(8);
                iKeyState &= ~Key_SOFT2;
                return;
            }
            break;

        case 4:
            // Environment.TickCount is in milliseconds, so the lock screen stays for just over
            // 3000 ms before input is allowed again.
            if (Environment.TickCount - inTime > 3000) {
                gameSubState = 3;
                return;
            }
            break;
        }
    }

    /// <summary>
    /// Plays the ending. Substate 0 loads the final image and strings, 1 waits 73 frames, 2 pages
    /// the ending text and 3 waits for a key to go back to the title screen.
    /// </summary>
    private void runEnding() {
        switch (gameSubState) {
        default:
            return;

        case 0:
            inGameHeader = null;
            inGameTileLeft = null;
            inGameTileRight = null;
            inGameTileMiddle = null;
            CollectGarbage();
            endingStr1 = text[97];
            endingStr2 = text[103];
            endingStr3 = text[104];
            dialogStr = endingStr2;
            dialogMaxLines = 0;
            dialogTotalLines = 0;
            dialogScrollIndex = 0;
            dialogTextWidth = 0;
            dialogHeight = 0;
            dialogNext = false;
            try {
                if (endImage == null) {
                    endImage = BionicWM.createImageFromResource("final_scene.png");
                }
            }
            catch (Exception ex) {
                BionicWM.print("" + ex);
            }
            playBGM(4);
            bgm_time_count = 0;
            runCounter = 0;
            gameSubState = 1;
            return;

        case 1:
            bgm_time_count++;
            if (bgm_time_count >= 73) {
                gameSubState = 2;
                setSoftLabel(1, 1);
                return;
            }
            break;

        case 2:
            int ecH = commBottom == null ? 0 : commBottom.Height;
            // Unlike the briefing, the text area takes away only the bottom bar, two top tiles and
            // 9 pixels, with no title or portrait.
            dialogHeight = (short) (scr_height - (ecH + monTileTop.Height * 2 + 5 + 4));
            dialogTextWidth = (short) (scr_width - monTileLeft.Width * 2);
            String[] lines = gameFont.splitString(dialogStr, dialogTextWidth, FONT_MENU_FONT);
            dialogMaxLines = (sbyte) (dialogHeight / (gameFont.getHeight(FONT_MENU_FONT) + 2));
            dialogTotalLines = (sbyte) lines.Length;
            if (isTrgPressed(key_fire) || isTrgPressed(key_down) || isTrgPressed(Key_SOFT1)) {
                // On the last page, or if all text fits, a press moves to substate 3 instead of
                // ending a dialog event.
                if (dialogNext || dialogMaxLines >= dialogTotalLines) {
                    gameSubState = 3;
                    playSound(8);
                    dialogNext = false;
                    return;
                }
                // As in the briefing, a one-line page steps by one line, not by zero.
                dialogScrollIndex += (sbyte) (dialogMaxLines == 1 ? 1 : dialogMaxLines - 1);
                if (dialogScrollIndex >= dialogTotalLines - dialogMaxLines) {
                    dialogNext = true;
                    return;
                }
            }
            break;

        case 3:
            if (isTrgPressed(key_fire) || isTrgPressed(Key_SOFT1)) {
                endImage = null;
                CollectGarbage();
                gameState = 1;
                gameSubState = 0;
                playSound(8);
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Edits key bindings. keyActions holds two key slots per action. Substate 0 picks a row, 1
    /// waits for a key and 2 asks about a key already bound elsewhere.
    /// </summary>
    private void runKeyConfig() {
        switch (gameSubState) {
        default:
            return;

        case 0:
            // Rows run from 0 to keyActions.Length inclusive, and both ends wrap. Up from 0 goes
            // to the extra final row, and down from that row goes to 0.
            if (isTrgPressed(Key_UP)) {
                keyConfigIndex--;
                if (keyConfigIndex < 0) {
                    keyConfigIndex = (sbyte) keyActions.Length;
                }
            }
            if (isTrgPressed(Key_DOWN)) {
                keyConfigIndex++;
                if (keyConfigIndex > keyActions.Length) {
                    keyConfigIndex = 0;
                }
            }
            if (isTrgPressed(BionicWM.Key_SOFT1) || isTrgPressed(BionicWM.Key_SEL)) {
                setSoftLabel(1, 5);
                setSoftLabel(2, 6);
                // The extra final row opens question screen 16. It saves the current screen as
                // prev and the earlier return point as next.
                if (keyConfigIndex == keyActions.Length) {
                    nextGameState = prevGameState;
                    nextGameSubState = prevGameSubState;
                    prevGameState = gameState;
                    prevGameSubState = gameSubState;
                    gameState = 16;
                    questionStr = text[157];
                    questionTitle = text[166];
                }
                else {
                    gameSubState = 1;
                }
                iKeyState &= ~Key_SOFT1;
            }
            // Soft key 2 applies the bindings, saves option_data and goes back to the options
            // screen at optionsState.
            if (isTrgPressed(BionicWM.Key_SOFT2)) {
                setKeys();
                setKeyConfig();
                writeTimes(option_data, "option_data");
                gameState = 12;
                gameSubState = optionsState;
                iKeyState &= ~Key_SOFT2;
                return;
            }
            break;

        case 1:
            // Only the first valid key pressed this frame is taken. The new key goes into slot 0
            // and the old slot 0 moves to slot 1, so each action keeps its two most recent keys.
            for (int j = 0; j < validKeys.Length; j++) {
                if (isTrgPressed(1 << validKeys[j])) {
                    if (checkDuplicateKey(validKeys[j])) {
                        duplicateKey = validKeys[j];
                        setSoftLabel(1, 5);
                        setSoftLabel(2, 6);
                        gameSubState = 2;
                    }
                    else {
                        keyActions[keyConfigIndex][1] = keyActions[keyConfigIndex][0];
                        keyActions[keyConfigIndex][0] = validKeys[j];
                    }
                    break;
                }
            }
            if (isTrgPressed(BionicWM.Key_SOFT2)) {
                // Clearing stores the old pair in lastKey0 and lastKey1 only if it held a key, so
                // clearing an empty row again keeps the stored pair.
                if (keyActions[keyConfigIndex][0] != -1 || keyActions[keyConfigIndex][1] != -1) {
                    lastKey0 = keyActions[keyConfigIndex][0];
                    lastKey1 = keyActions[keyConfigIndex][1];
                }
                keyActions[keyConfigIndex][0] = -1;
                keyActions[keyConfigIndex][1] = -1;
                iKeyState &= ~Key_SOFT2;
            }
            if (isTrgPressed(BionicWM.Key_SOFT1)) {
                // When leaving, a fully cleared row among the first seven actions gets its stored
                // pair back, unless both stored keys are 0. Zero is used as the empty value for
                // the stored pair.
                if (keyActions[keyConfigIndex][0] == -1 && keyActions[keyConfigIndex][1] == -1 && keyConfigIndex < 7) {
                    if (lastKey0 != 0 || lastKey1 != 0) {
                        keyActions[keyConfigIndex][0] = lastKey0;
                        keyActions[keyConfigIndex][1] = lastKey1;
                        lastKey0 = 0;
                        lastKey1 = 0;
                    }
                }
                setSoftLabel(1, 1);
                setSoftLabel(2, 2);
                gameSubState = 0;
                iKeyState &= ~Key_SOFT1;
                return;
            }
            break;

        case 2:
            if (isTrgPressed(BionicWM.Key_SOFT1)) {
                // Confirming a duplicate swaps keys. The slot at duplicateIndex gets this action's
                // primary key, and this action's primary slot gets the pressed key.
                keyActions[duplicateIndex[0]][duplicateIndex[1]] = keyActions[keyConfigIndex][0];
                keyActions[keyConfigIndex][0] = duplicateKey;
                setSoftLabel(1, -1);
                setSoftLabel(2, -1);
                setSoftLabel(1, 5);
                setSoftLabel(2, 6);
                gameSubState = 1;
                iKeyState &= ~Key_SOFT1;
            }
            if (isTrgPressed(BionicWM.Key_SOFT2)) {
                setSoftLabel(1, -1);
                setSoftLabel(2, -1);
                setSoftLabel(1, 5);
                setSoftLabel(2, 6);
                gameSubState = 1;
                iKeyState &= ~Key_SOFT2;
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Runs the game-over menu every frame with no substates and turns off vibration and explosion.
    /// The selection wraps at both ends of selectionItems.
    /// </summary>
    private void runGameOver() {
        explode = false;
        vibrate(0);
        if (isTrgPressed(Key_UP)) {
            selectionIndex--;
            if (selectionIndex < 0) {
                selectionIndex = (sbyte) (selectionItems.Length - 1);
            }
            playSound(8);
        }
        if (isTrgPressed(Key_DOWN)) {
            selectionIndex++;
            if (selectionIndex >= selectionItems.Length) {
                selectionIndex = 0;
            }
            playSound(8);
        }
        if (isTrgPressed(BionicWM.Key_SEL) || isTrgPressed(BionicWM.Key_SOFT1)) {
            // Entry 0 continues: three lives, full hp, and every stage flag masked with 5. That
            // keeps only bits 0 and 2, so 7 becomes 5 and 3 becomes 1. Then it opens stage select.
            // Any other entry goes to the title screen and resets the sprites.
            if (selectionIndex == 0) {
                player_rest = 3;
                player_hp = player_next_exp + 2;
                i0 = 0;
                while (i0 < stage_flg.Length) {
                    stage_flg[i0] &= 5;
                    i0++;
                }
                gameState = 3;
                gameSubState = 0;
            }
            else {
                gameState = 1;
                gameSubState = 0;
                initSprite();
            }
            playSound(8);
            iKeyState &= ~Key_SOFT1;
        }
    }

    private void runPrologue() {
        switch (gameSubState) {
        case 0:
            // The text height is its wrapped line count times the menu font height plus 2, using
            // the screen width minus a tile and 2 pixels on each side. The text starts just above
            // the bottom bar and the bottom tile.
            int ecH = commBottom != null ? commBottom.Height : 0;
            String tPro = text[0];
            prologueTextHeight = (short) (gameFont.splitString(tPro, scr_width - (monTileLeft.Width + 2) * 2, BionicWM.FONT_MENU_FONT).Length * (gameFont.getHeight(BionicWM.FONT_MENU_FONT) + 2));
            prologueYPos = (short) (scr_height - ecH - monTileBottom.Height);
            runCounter = 0;
            gameSubState = 1;
            break;

        case 1:
            // After 15 frames the text scrolls up by scrollSpeed per frame. It stops once its
            // bottom edge has passed the top tile, that is when y <= topTileHeight - textHeight.
            if (runCounter > 15) {
                prologueYPos -= scrollSpeed;
            }
            if (prologueYPos <= monTileTop.Height - prologueTextHeight) {
                waiting(2000);
                // A zero at save_data[64] turns on the tutorial before the first briefing, event
                // 0, starts.
                if (save_data[64] == 0) {
                    tutorial = true;
                }
                gameState = 4;
                gameSubState = 10;
                event_no = (short) 0;
            }
            break;
        }
        // These key checks run after the switch in every substate, so the prologue can be skipped
        // or left at any time.
        if (isTrgPressed(Key_SOFT1) || isTrgPressed(Key_SEL)) {
            if (save_data[64] == 0) {
                tutorial = true;
            }
            gameState = 4;
            gameSubState = 10;
            event_no = (short) 0;
            iKeyState &= ~Key_SOFT1;
            iKeyState &= ~Key_SEL;
            return;
        }
        if (isTrgPressed(Key_SOFT2)) {
            gameState = 1;
            gameSubState = 1;
            return;
        }
    }

    /// <summary>
    /// Debug menu with three rows: mark a stage cleared, jump to an area, or grant items. Without
    /// cheat it switches to the title screen but still handles input this frame.
    /// </summary>
    private void runCheat() {
        if (!cheat) {
            gameState = 1;
            gameSubState = 0;
        }
        if (isTrgPressed(Key_UP)) {
            selectionIndex--;
            if (selectionIndex < 0) {
                selectionIndex = 2;
            }
        }
        if (isTrgPressed(Key_DOWN)) {
            selectionIndex++;
            if (selectionIndex > 2) {
                selectionIndex = 0;
            }
        }
        if (isTrgPressed(Key_LEFT)) {
            // Stage numbers wrap within 1–16 and area numbers within 0–62.
            if (selectionIndex == 0) {
                stage_no--;
                if (stage_no < 1) {
                    stage_no = 16;
                }
            }
            if (selectionIndex == 1) {
                cheatArea--;
                if (cheatArea < 0) {
                    cheatArea = 62;
                }
            }
        }
        if (isTrgPressed(Key_RIGHT)) {
            if (selectionIndex == 0) {
                stage_no++;
                if (stage_no > 16) {
                    stage_no = 1;
                }
            }
            if (selectionIndex == 1) {
                cheatArea++;
                if (cheatArea > 62) {
                    cheatArea = 0;
                }
            }
        }
        if (isTrgPressed(Key_SEL) || isTrgPressed(Key_SOFT1)) {
            if (selectionIndex == 0) {
                // clear_item holds three entries per stage: a marker (-1 means no reward), then
                // the item_list row and column to set. A reward is given only for stages below 13
                // that are not yet cleared. Stages 13–16 grant fixed items.
                i0 = stage_no * 3;
                if (stage_no < 13 && (stage_flg[stage_no] & 1) == 0 && clear_item[i0] != -1) {
                    item_list[clear_item[i0 + 1]][clear_item[i0 + 2]] = 1;
                }
                if (stage_no == 13) {
                    item_list[3][1] = 1;
                }
                if (stage_no == 14) {
                    item_list[2][1] = 1;
                }
                if (stage_no == 15) {
                    item_list[1][1] = 1;
                    item_list[2][2] = 1;
                }
                if (stage_no == 16) {
                    item_list[0][4] = 1;
                    item_list[2][3] = 1;
                }
                stage_flg[stage_no] |= 1;
                saveGame();
            }
            // Jumps into area cheatArea after setting its stage from stage_no_map. Play is set up
            // as stage select does, and two items are granted first.
            if (selectionIndex == 1) {
                item_list[0][0] = 1;
                item_list[2][0] = 1;
                tutorial = false;
                explode = false;
                area_no = cheatArea;
                stage_no = stage_no_map[cheatArea];
                door_no = 0;
                door_open = 1;
                protect_cnt = item_list[1][0];
                if (item_list[1][1] != 0) {
                    protect_cnt = 3;
                }
                if (item_list[1][2] != 0) {
                    protect_cnt = 5;
                }
                kusuri_use = 0;
                core_break[0] = 0;
                core_break[1] = 0;
                player_hp = player_next_exp + 2;
                CollectGarbage();
                gameState = 2;
                gameSubState = 0;
            }
            if (selectionIndex == 2) {
                for (int i = 0; i < item_list[0].Length; i++) {
                    item_list[0][i] = 1;
                }
                item_list[1][2] = 1;
                item_list[2][3] = 1;
                item_list[3][0] = 1;
                item_list[3][1] = 1;
                item_list[3][2] = 1;
                item_list[3][3] = 1;
                item_list[3][4] = 1;
            }
        }
        if (isTrgPressed(Key_SOFT2)) {
            gameState = 1;
            gameSubState = 2;
            iKeyState &= ~Key_SOFT2;
        }
    }

    /// <summary>
    /// Stores the current tick count in milliseconds. endTimer must be called after this.
    /// </summary>
    private static void startTimer() {
        timer = Environment.TickCount;
    }

    /// <summary>
    /// Replaces the stored start tick with the elapsed time and returns it. A start at 5000 and an
    /// end at 5250 give 250. A second call without a new start gives a value that is not an elapsed
    /// time.
    /// </summary>
    private static int endTimer() {
        timer = Environment.TickCount - timer;
        return timer;
    }
}
}

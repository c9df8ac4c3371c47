/*
 * Draws the game's non-play screens into the shared graphics context g and runs the boot and
 * loading steps that come before the title. The screens covered are the language and question
 * menus, the stage-clear panel, the dialog overlay, the mission briefing, the stage map, the
 * ending, key configuration, game over, the prologue scroll and a debug menu. Several draw methods
 * use gameSubState to pick what the current step shows, and runCounter drives blinking arrows,
 * typewriter text and sliding images. Most screens end by rewriting the touch box arrays from
 * index 2 upward and setting touchBoxNum, which replaces whatever the previous screen registered
 * there. runInitGame waits out a splash delay, then loads options and text and moves to state 23.
 * runLoading loads data tables once, guarded by first_exec, then loads title images and moves to
 * state 1, using initProgress and updateProgress to count and repaint each step.
 */
using System;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Net.NetworkInformation;
using System.Windows;

namespace Bionic
{
    public partial class BionicWM : System.Windows.Forms.Form, PlayerListener
    {

        /// <summary>
        /// Draws a header, the question text wrapped under the text bar, and the selection menu.
        /// The menu is centred in the space between the end of the text and the top of the menu
        /// image at the bottom of the screen.
        /// </summary>
        private void drawQuestion()
        {
            // Height of the bottom menu image, or 0 when none is loaded, in which case the free
            // area runs to the bottom of the screen.
            int height;
            if (menuImage != null)
                height = menuImage.Height;
            else
                height = 0;

            drawGradient();

            this.g.setColor(13160608);
            this.drawMenuHeader(this.questionTitle);
            Int16 indent = 2;
            // An indent of 2 on each side gives a text width of scr_width - 4, the same width
            // splitString uses below, so the line count used for layout matches the wrapped
            // drawing.
            this.gameFont.drawStringWrapped(this.g, this.questionStr, (int)indent, this.textBar.Height + Bionic.Layout.QUESTION_TEXT_OFFSET, this.scr_width - (int)indent - (int)indent, 8, FONT_MENU_FONT, this.gameFont.getHeight(0) + 2, true);
            // Y just below the last question line, for example a bar height of 20, an offset of 10
            // and 3 lines of font height 12 give 30 + 3 * 14 = 72.
            int startPos = this.textBar.Height + Bionic.Layout.QUESTION_TEXT_OFFSET + this.gameFont.splitString(this.questionStr, this.scr_width - 4, FONT_MENU_FONT).Length * (this.gameFont.getHeight(FONT_MENU_FONT) + 2);
            int freeBottom = this.scr_height - height;
            // Midpoint between the text end and freeBottom, pushed down by half a font height;
            // with startPos 72, freeBottom 300 and font height 12 this is 72 + 114 + 6 = 192.
            int menuY = startPos + (freeBottom - startPos) / 2 + this.gameFont.getHeight(FONT_MENU_FONT) / 2;
            this.drawMenuSelection(this.selectionItems, 0, menuY, this.selectionIndex, 2, 0, 9868950, 13160608);
        }

        /// <summary>
        /// Draws the language picker with its list centred at mid-screen height.
        /// </summary>
        private void drawLanguages()
        {
            drawGradient();

            this.g.setColor(13160608);
            // The header string is indexed from the English entry by the highlighted language, so
            // the title changes language as the cursor moves.
            this.drawMenuHeader(this.bootText[BootConstants.INIT_SELECT_LANGUAGE_EN + (int)this.languageSelected]);
            this.drawMenuSelection(this.languages, 0, this.scr_height / 2, (int)this.languageSelected, 5, 0, 9868950, 13160608);
        }

        /// <summary>
        /// Draws the stage-clear panel once gameSubState passes 1, and its dialog text once it
        /// passes 2. The full-screen touch box is set in every sub-state.
        /// </summary>
        private void drawStageClear()
        {
            if ((int)this.gameSubState > 1)
            {
                // Square side grows with stageClearPercentage up to 66% of screen width, with
                // multiplication before each division: width 240 at 50% gives 240 * 66 / 100 =
                // 158, then 158 * 50 / 100 = 79.
                int width = this.scr_width * 66 / 100 * (int)this.stageClearPercentage / 100;
                this.g.setColor(0);
                this.g.fillRect(this.scr_width / 2 - width / 2, this.scr_height / 2 - width / 2, width, width);
                this.g.setColor(13160608);
                this.g.drawRect(this.scr_width / 2 - width / 2, this.scr_height / 2 - width / 2, width, width);
                if ((int)this.gameSubState > 2)
                {
                    int textY = this.scr_height / 2 - width / 2 + Bionic.Layout.STAGE_CLEAR_TEXT_OFFSET;
                    // Text is wrapped 8 pixels narrower than the panel, leaving 4 pixels of margin
                    // on each side.
                    string[] lines = this.gameFont.splitString(this.dialogStr, width - 8, FONT_MENU_FONT);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Only lines in the window dialogScrollIndex to dialogScrollIndex +
                        // dialogMaxLines - 1 are drawn, and textY advances only for those lines,
                        // so the visible lines start at the top of the panel.
                        if (i >= this.dialogScrollIndex && i < this.dialogScrollIndex + this.dialogMaxLines)
                        {
                            this.gameFont.drawString(this.g, lines[i], this.scr_width / 2 - width / 2 + 4, textY, width - 4, 8, FONT_MENU_FONT);
                            textY += this.gameFont.getHeight(FONT_MENU_FONT) + 2;
                        }
                    }
                    // The down arrow appears only while lines remain below the window, and
                    // runCounter % 15 < 8 shows it for 8 of every 15 frames to make it blink.
                    if (this.dialogScrollIndex < this.dialogTotalLines - this.dialogMaxLines && this.runCounter % 15 < 8)
                    {
                        FennefenUtilities.drawArrow(this.g, this.scr_width / 2, this.scr_height / 2 + width / 2 - 2 - 5, 1, 5, 13742429);
                    }
                }
                this.statusDisp();
            }
            // The whole screen becomes a single touch region in slot 2, and touchBoxNum 3 marks
            // slots 0 to 2 as in use.
            this.touchBoxLocX[2] = 0;
            this.touchBoxLocY[2] = 0;
            this.touchBoxSizeX[2] = this.scr_width;
            this.touchBoxSizeY[2] = this.scr_height;
            this.touchBoxNum = 3;
        }

        /// <summary>
        /// Draws the current game scene with a dialog box over it. The box holds the scrolling text
        /// window, an optional image at the right and a blinking more-text arrow.
        /// </summary>
        private void drawDialog()
        {
            // Nothing is drawn before sub-state 2 or while the box height is 0, except during
            // event 60, which draws the box even then.
            if ((int)this.gameSubState < 2 || (int)this.dialogHeight == 0)
            {
                if ((int)event_no != 60)
                {
                    return;
                }
            }
            spr[112][4] = 0;
            this.drawScreen();
            // The box top sits at 28% of screen height, so a 320-pixel screen puts it at 89.
            int y = this.scr_height * 28 / 100;
            this.g.setColor(0);
            this.g.fillRect(0, y, this.scr_width, (int)this.dialogHeight);
            this.g.setColor(13160608);
            // The outline is one pixel narrower than the fill so its right edge falls inside the
            // screen.
            this.g.drawRect(0, y, this.scr_width - 1, (int)this.dialogHeight);
            y += 2;
            string[] lines = this.gameFont.splitString(this.dialogStr, (int)this.dialogTextWidth, FONT_MENU_FONT);
            for (int i = 0; i < lines.Length; i++)
            {
                if (i >= this.dialogScrollIndex && i < this.dialogScrollIndex + this.dialogMaxLines)
                {
                    this.gameFont.drawString(this.g, lines[i], 5, y, (int)this.dialogTextWidth, 8, FONT_MENU_FONT);
                    y += this.gameFont.getHeight(FONT_MENU_FONT) + 2;
                }
            }
            // y is reset to the box top so the image and the arrow are placed relative to the box,
            // not after the last text line.
            y = this.scr_height * 28 / 100;
            y += 2;
            if (this.dialogImage != null)
            {
                this.g.drawImage(this.dialogImage, this.scr_width - 2, y, 160);
            }
            if (this.dialogScrollIndex < this.dialogTotalLines - this.dialogMaxLines && this.runCounter % 15 < 8)
            {
                // The arrow is centred on the text column and placed dialogMaxLines line heights
                // below the first text line, just under the last visible line.
                FennefenUtilities.drawArrow(this.g, 5 + (int)this.dialogTextWidth / 2, y + (this.gameFont.getHeight(FONT_MENU_FONT) + 2) * this.dialogMaxLines, 1, 5, 13742429);
            }
        }

        /// <summary>
        /// Draws the mission briefing: an uppercase title, a framed image area, a monitor panel
        /// with scrolling dialog text, and the tiled bottom image. In sub-state 10 only the title
        /// is drawn, revealed character by character.
        /// </summary>
        private void drawBrief()
        {
            this.g.setColor(2236962);
            this.g.fillRect(0, 0, this.scr_width, this.scr_height);
            this.g.setColor(13160608);
            // The title is text[96] in upper case with "..." appended; the typewriter reveal below
            // measures positions in this full string.
            string text = this.text[96].ToUpper() + "...";
            string[] titleLines = this.gameFont.splitString(text, this.scr_width, FONT_TITLE_FONT);
            int frameThickness = 2;
            int titleHeight = 0;
            if ((int)this.gameSubState == 10)
            {
                int shownChars = 0;
                for (int i = 0; i < titleLines.Length; i++)
                {
                    // Characters of this line to show, equal to the frame position in the reveal
                    // cycle minus the line's start in the full text. For example, with text length
                    // 20 and runCounter 25 the position is 5, so a line starting at 0 shows 5
                    // characters and a line starting at 13 gets -8 and is hidden.
                    shownChars = this.runCounter % text.Length - text.IndexOf(titleLines[i]);
                    // A value between 0 and the line length means the line is partly revealed, so
                    // only that prefix is drawn.
                    if (shownChars >= 0 && shownChars <= titleLines[i].Length)
                    {
                        string str = titleLines[i].Substring(0, shownChars = this.runCounter % text.Length - text.IndexOf(titleLines[i]));
                        this.gameFont.drawString(this.g, str, 5, Bionic.Layout.BRIEF_TITLE_OFFSET + titleHeight, this.scr_width, 16, FONT_TITLE_FONT);
                        titleHeight += this.gameFont.getHeight(FONT_TITLE_FONT) + 2;
                    }
                    else
                    {
                        // A value past the line length means the line is fully revealed; a
                        // negative value means the line is not reached yet, so nothing is drawn,
                        // but its height is still reserved.
                        if (shownChars >= 0)
                        {
                            this.gameFont.drawString(this.g, titleLines[i], 5, Bionic.Layout.BRIEF_TITLE_OFFSET + titleHeight, this.scr_width, 16, FONT_TITLE_FONT);
                        }
                        titleHeight += this.gameFont.getHeight(FONT_TITLE_FONT) + 2;
                    }
                }
                // The reveal restarts every text.Length frames because of the modulo, and this
                // sub-state never reaches the image or dialog text.
                return;
            }
            titleHeight = 0;
            for (int j = 0; j < titleLines.Length; j++)
            {
                this.gameFont.drawString(this.g, titleLines[j], 5, Bionic.Layout.BRIEF_TITLE_OFFSET + titleHeight, this.scr_width, 16, FONT_TITLE_FONT);
                titleHeight += this.gameFont.getHeight(FONT_TITLE_FONT) + 2;
            }
            // Top of the image area, below the title lines plus a fixed gap.
            int y = Bionic.Layout.BRIEF_TITLE_OFFSET + titleHeight + Bionic.Layout.BRIEF_IMAGE_OFFSET;
            // The frame is made of filled bars. The side posts sit half the image width plus a
            // quarter of it from the centre, so width 240 and image width 80 put them at x 60 and
            // x 180.
            this.g.fillRect(0, y - 5, this.scr_width, frameThickness);
            // The bottom bar runs from the left edge to the right post, 5 pixels below the image.
            this.g.fillRect(0, y + (int)this.imageHeight + 5, this.scr_width / 2 + (int)this.imageWidth / 2 + (int)this.imageWidth * 25 / 100, frameThickness);
            // The right post starts 10% of the image height down and reaches the bottom bar.
            this.g.fillRect(this.scr_width / 2 + (int)this.imageWidth / 2 + (int)this.imageWidth * 25 / 100, y + (int)this.imageHeight * 10 / 100, frameThickness, (int)this.imageHeight - (int)this.imageHeight * 10 / 100 + 5 + frameThickness);
            this.g.fillRect(this.scr_width / 2 - (int)this.imageWidth / 2 - (int)this.imageWidth * 25 / 100, y - 5, frameThickness, (int)this.imageHeight + 10);
            // A bar from the right post toward the right edge, at the same height as the top of
            // the right post.
            this.g.fillRect(this.scr_width / 2 + (int)this.imageWidth / 2 + (int)this.imageWidth * 25 / 100, y + (int)this.imageHeight * 10 / 100, this.scr_width / 2 - (int)this.imageWidth / 2 + (int)this.imageWidth * 25 / 100, frameThickness);
            // Separator line below the image area, BRIEF_BORDER_OFFSET under the image bottom.
            this.g.fillRect(0, y + (int)this.imageHeight + Bionic.Layout.BRIEF_BORDER_OFFSET, this.scr_width, 2);
            // Shows the portrait when one is set, otherwise cycles the three fuzz frames by
            // runCounter % 3, otherwise fills a black placeholder of the image size.
            if (this.dialogImage != null)
            {
                this.g.drawImage(this.dialogImage, this.scr_width / 2, y, 136);
            }
            else if (this.fuzzImages != null)
            {
                this.g.drawImage(this.fuzzImages[this.runCounter % 3], this.scr_width / 2, y, 136);
            }
            else
            {
                this.g.setColor(0);
                this.g.fillRect(this.scr_width / 2 - (int)this.imageWidth / 2, y, (int)this.imageWidth, (int)this.imageHeight);
                // The text colour is restored because the placeholder branch switched to black.
                this.g.setColor(13160608);
            }
            y += (int)this.imageHeight + Bionic.Layout.BRIEF_BORDER_OFFSET + 2;
            // With no bottom image the monitor panel extends to the bottom of the screen.
            int bottomHeight = (this.commBottom != null) ? this.commBottom.Height : 0;
            this.drawMonitor(0, y, this.scr_width, this.scr_height - bottomHeight - y);
            if (this.commBottom != null)
            {
                // The bottom image is tiled across the width in steps of its own width, starting
                // at x 0.
                this.g.drawImage(this.commBottom, 0, this.scr_height, 18);
                if (this.scr_width > (int)this.commBottom.Width)
                {
                    for (int k = (int)this.commBottom.Width; k < this.scr_width; k += (int)this.commBottom.Width)
                    {
                        this.g.drawImage(this.commBottom, k, this.scr_height, 18);
                    }
                }
            }
            // The text starts below the monitor's top tile plus a fixed offset.
            y += Bionic.Layout.BRIEF_TEXT_OFFSET + (int)this.monTileTop.Height;
            this.g.setColor(13160608);
            string[] lines = this.gameFont.splitString(this.dialogStr, (int)this.dialogTextWidth, FONT_MENU_FONT);
            // A null result returns before the arrow and the touch box are drawn, so the touch
            // entries from earlier frames stay in place.
            if (lines == null)
            {
                return;
            }
            for (int l = 0; l < lines.Length; l++)
            {
                if (l >= this.dialogScrollIndex && l < this.dialogScrollIndex + this.dialogMaxLines)
                {
                    this.gameFont.drawString(this.g, lines[l], this.scr_width / 2 - (int)this.dialogTextWidth / 2, y, (int)this.dialogTextWidth, 8, FONT_MENU_FONT);
                    y += this.gameFont.getHeight(FONT_MENU_FONT) + 2;
                }
            }
            if (this.dialogScrollIndex < this.dialogTotalLines - this.dialogMaxLines && this.runCounter % 15 < 8)
            {
                // The arrow sits above the bottom image and the monitor's bottom tile.
                FennefenUtilities.drawArrow(this.g, this.scr_width / 2, this.scr_height - bottomHeight - 2 - (int)this.monTileBottom.Height - 5 - 2, 1, 5, 13742429);
            }
            this.touchBoxLocX[2] = 0;
            this.touchBoxLocY[2] = 0;
            this.touchBoxSizeX[2] = this.scr_width;
            this.touchBoxSizeY[2] = this.scr_height;
            this.touchBoxNum = 3;
        }

        /// <summary>
        /// Draws the stage map with unlocked stage icons, a crosshair cursor and an optional
        /// message box, and registers touch boxes for the icons.
        /// </summary>
        private void drawStageSelect()
        {
            // Below sub-state 3 the screen is just cleared and the touch boxes are left unchanged.
            if ((int)this.gameSubState < 3)
            {
                this.g.setColor(0);
                this.g.fillRect(0, 0, this.scr_width, this.scr_height);
                return;
            }
            this.g.setColor(0);
            this.g.fillRect(0, 0, this.scr_width, this.scr_height);
            this.drawMenuHeader(this.text[163]);
            this.g.setColor(13160608);
            if (this.mapImage != null)
            {
                this.g.drawImage(this.mapImage, this.scr_width / 2, this.scr_height / 2, 264);
            }
            this.g.translate(0, 0);
            // levelImg[i] belongs to stage i + 1: its unlock flag is bit 0 of stage_flg[i + 1],
            // and its offset from the map's top-left corner is levelIconPos[i + 1].
            for (int i = 0; i < this.levelImg.Length; i++)
            {
                if ((stage_flg[i + 1] & 1) != 0)
                {
                    this.g.drawImage(this.levelImg[i], this.scr_width / 2 - (int)this.mapImage.Width / 2 + (int)this.levelIconPos[i + 1][0], this.scr_height / 2 - (int)this.mapImage.Height / 2 + (int)this.levelIconPos[i + 1][1], 144);
                }
            }
            // The cursor and crosshair are hidden while the sub-state 4 message is shown.
            if (this.cursorImage != null && (int)this.gameSubState != 4)
            {
                this.g.drawImage(this.cursorImage, (int)this.cursorX, (int)this.cursorY, 264);
                this.g.setColor(9632642);
                // The crosshair lines run one pixel above and left of the cursor centre, stopping
                // at the cursor's edges. The upper vertical segment starts at the map top rather
                // than the screen top.
                this.g.drawLine(0, (int)this.cursorY - 1, (int)this.cursorX - (int)this.cursorImage.Width / 2, (int)this.cursorY - 1);
                this.g.drawLine((int)this.cursorX + (int)this.cursorImage.Width / 2, (int)this.cursorY - 1, this.scr_width, (int)this.cursorY - 1);
                this.g.drawLine((int)this.cursorX - 1, this.scr_height / 2 - (int)this.mapImage.Height / 2, (int)this.cursorX - 1, (int)this.cursorY - (int)this.cursorImage.Height / 2);
                this.g.drawLine((int)this.cursorX - 1, (int)this.cursorY + (int)this.cursorImage.Height / 2, (int)this.cursorX - 1, this.scr_height);
            }
            this.g.translate(0, 0);
            if (this.mapBottom != null)
            {
                this.g.drawImage(this.mapBottom, this.scr_width, this.scr_height, 34);
            }
            // Sub-state 4 shows text[99] in a box 80% of the screen wide, placed 10% in from the
            // left.
            if ((int)this.gameSubState == 4)
            {
                string text = this.text[99];
                string[] lines = this.gameFont.splitString(text, this.scr_width * 80 / 100 - 4, FONT_MENU_FONT);
                // With 2 lines of font height 12, the box is 2 * 14 + 6 = 34 high, and its top is
                // the screen centre minus 14 minus 3.
                int boxHeight = lines.Length * (this.gameFont.getHeight(FONT_MENU_FONT) + 2) + 6;
                int y = this.scr_height / 2 - lines.Length * (this.gameFont.getHeight(FONT_MENU_FONT) + 2) / 2 - 3;
                this.g.setColor(0);
                this.g.fillRect(this.scr_width * 10 / 100, y, this.scr_width * 80 / 100, boxHeight);
                this.g.setColor(13160608);
                this.g.drawRect(this.scr_width * 10 / 100, y, this.scr_width * 80 / 100, boxHeight);
                y += 3;
                // Only the text blinks, 8 of every 15 frames; the box stays visible.
                if (this.runCounter % 15 < 8)
                {
                    for (int j = 0; j < lines.Length; j++)
                    {
                        this.gameFont.drawString(this.g, lines[j], this.scr_width * 10 / 100 + 2, y, this.scr_width * 80 / 100 - 4, 8, FONT_MENU_FONT);
                        y += this.gameFont.getHeight(FONT_MENU_FONT) + 2;
                    }
                }
            }
            // Every icon gets a touch box whether or not its stage is unlocked, sized from its
            // image. Slots 2 to levelImg.Length + 1 mirror the drawing positions, which needs
            // mapImage loaded because its size is read here without a check.
            if ((int)this.gameSubState != 4)
            {
                for (int k = 0; k < this.levelImg.Length; k++)
                {
                    this.touchBoxLocX[2 + k] = this.scr_width / 2 - (int)this.mapImage.Width / 2 + (int)this.levelIconPos[k + 1][0];
                    this.touchBoxLocY[2 + k] = this.scr_height / 2 - (int)this.mapImage.Height / 2 + (int)this.levelIconPos[k + 1][1];
                    this.touchBoxSizeX[2 + k] = (int)this.levelImg[k].Width;
                    this.touchBoxSizeY[2 + k] = (int)this.levelImg[k].Height;
                }
                // Four more boxes follow at fixed offsets from the map corner, all sized like
                // levelImg[1]. With 5 icons, touchBoxNum goes from 7 to 11.
                this.touchBoxNum = this.levelImg.Length + 2;
                this.touchBoxLocX[this.touchBoxNum] = 13 + (this.scr_width / 2 - (int)this.mapImage.Width / 2);
                this.touchBoxLocY[this.touchBoxNum] = 57 + (this.scr_height / 2 - (int)this.mapImage.Height / 2);
                this.touchBoxSizeX[this.touchBoxNum] = (int)this.levelImg[1].Width;
                this.touchBoxSizeY[this.touchBoxNum] = (int)this.levelImg[1].Height;
                this.touchBoxNum++;
                this.touchBoxLocX[this.touchBoxNum] = 71 + (this.scr_width / 2 - (int)this.mapImage.Width / 2);
                this.touchBoxLocY[this.touchBoxNum] = 41 + (this.scr_height / 2 - (int)this.mapImage.Height / 2);
                this.touchBoxSizeX[this.touchBoxNum] = (int)this.levelImg[1].Width;
                this.touchBoxSizeY[this.touchBoxNum] = (int)this.levelImg[1].Height;
                this.touchBoxNum++;
                this.touchBoxLocX[this.touchBoxNum] = 119 + (this.scr_width / 2 - (int)this.mapImage.Width / 2);
                this.touchBoxLocY[this.touchBoxNum] = 116 + (this.scr_height / 2 - (int)this.mapImage.Height / 2);
                this.touchBoxSizeX[this.touchBoxNum] = (int)this.levelImg[1].Width;
                this.touchBoxSizeY[this.touchBoxNum] = (int)this.levelImg[1].Height;
                this.touchBoxNum++;
                this.touchBoxLocX[this.touchBoxNum] = 100 + (this.scr_width / 2 - (int)this.mapImage.Width / 2);
                this.touchBoxLocY[this.touchBoxNum] = 38 + (this.scr_height / 2 - (int)this.mapImage.Height / 2);
                this.touchBoxSizeX[this.touchBoxNum] = (int)this.levelImg[1].Width;
                this.touchBoxSizeY[this.touchBoxNum] = (int)this.levelImg[1].Height;
                this.touchBoxNum++;
            }
            else
            {
                // While the message is shown, a single full-screen box replaces the icon boxes.
                this.touchBoxLocX[2] = 0;
                this.touchBoxLocY[2] = 0;
                this.touchBoxSizeX[2] = this.scr_width;
                this.touchBoxSizeY[2] = this.scr_height;
                this.touchBoxNum = 3;
            }
        }

        /// <summary>
        /// Draws the ending inside the monitor panel: in sub-state 1 a sliding image and a title
        /// sliding in, in sub-state 2 the scrolling dialog, and in sub-state 3 a closing text. It
        /// ends with the tiled bottom image and a full-screen touch box.
        /// </summary>
        private void drawEnding()
        {
            int bottomHeight = (this.commBottom != null) ? this.commBottom.Height : 0;
            this.drawMonitor(0, 0, this.scr_width, this.scr_height - bottomHeight);
            this.g.setColor(13160608);
            string[] lines = null;
            if ((int)this.gameSubState == 1)
            {
                // The inner area of the monitor excludes a left and right tile width and a top and
                // bottom tile height; drawing is clipped to it.
                int areaWidth = this.scr_width - (int)this.monTileLeft.Width * 2;
                int areaHeight = this.scr_height - (int)this.monTileTop.Height * 2;
                this.g.setClip((int)this.monTileLeft.Width, (int)this.monTileTop.Height, areaWidth, areaHeight);
                int halfPhase = 15;
                int posY = this.scr_height / 2 - (int)this.endImage.Height / 2;
                // For the first 30 frames the image's distance from the right inner edge shrinks
                // from its full width toward 1/30 of it, so at runCounter 0 it sits one image
                // width in from the edge.
                if (this.runCounter < halfPhase * 2)
                {
                    this.g.drawImage(this.imgLoad, this.scr_width - (int)this.monTileLeft.Width - (int)this.imgLoad.Width * (halfPhase * 2 - this.runCounter % (halfPhase * 2)) / (halfPhase * 2), posY, 288);
                }
                else if (this.runCounter < halfPhase * 4)
                {
                    // For frames 30 to 59 the image moves from the right inner edge back to one
                    // image width in, while the text's x moves from the right inner edge toward
                    // the left inner edge. At runCounter 30 both start at the right edge.
                    this.g.drawImage(this.imgLoad, this.scr_width - (int)this.monTileLeft.Width - (int)this.imgLoad.Width + (int)this.imgLoad.Width * (halfPhase * 2 - this.runCounter % (halfPhase * 2)) / (halfPhase * 2), posY, 288);
                    posY += this.gameFont.getHeight(FONT_MENU_FONT) / 2;
                    int textX = this.scr_width - (int)this.monTileLeft.Width - areaWidth + areaWidth * (halfPhase * 2 - this.runCounter % (halfPhase * 2)) / (halfPhase * 2);
                    lines = this.gameFont.splitString(this.endingStr1.ToUpper(), areaWidth - 4, FONT_TITLE_FONT);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        this.gameFont.drawString(this.g, lines[i], textX, posY - this.gameFont.getHeight(FONT_TITLE_FONT / 2), areaWidth, 8, FONT_TITLE_FONT);
                        posY += this.gameFont.getHeight(FONT_TITLE_FONT) + 2;
                    }
                }
                else
                {
                    // After frame 59 the title is drawn still, wrapped from the left inner edge.
                    posY += this.gameFont.getHeight(FONT_MENU_FONT) / 2;
                    this.gameFont.drawStringWrapped(this.g, this.endingStr1.ToUpper(), (int)this.monTileLeft.Width, posY - this.gameFont.getHeight(FONT_TITLE_FONT / 2), areaWidth, 8, FONT_TITLE_FONT, this.gameFont.getHeight(FONT_TITLE_FONT) + 2, true);
                }
                // Restores the clip so the bottom image and later screens are not limited to the
                // monitor interior.
                this.resetClip();
            }
            else if ((int)this.gameSubState == 2)
            {
                // Text is shown through the scroll window, starting under the monitor's top tile.
                int textY = (int)this.monTileTop.Height + Bionic.Layout.ENDING_TEXT_OFFSET;
                lines = this.gameFont.splitString(this.dialogStr, (int)this.dialogTextWidth, FONT_MENU_FONT);
                for (int j = 0; j < lines.Length; j++)
                {
                    if (j >= this.dialogScrollIndex && j < this.dialogScrollIndex + this.dialogMaxLines)
                    {
                        this.gameFont.drawString(this.g, lines[j], (int)this.monTileLeft.Width, textY, (int)this.dialogTextWidth, 8, FONT_MENU_FONT);
                        textY += this.gameFont.getHeight(FONT_MENU_FONT) + 2;
                    }
                }
                if (this.dialogScrollIndex < this.dialogTotalLines - this.dialogMaxLines && this.runCounter % 15 < 8)
                {
                    FennefenUtilities.drawArrow(this.g, this.scr_width / 2, this.scr_height - bottomHeight - (int)this.monTileTop.Height - 2 - 5, 1, 5, 13742429);
                }
            }
            else if ((int)this.gameSubState == 3)
            {
                // The closing text starts half the bottom image height above the vertical centre.
                this.gameFont.drawStringWrapped(this.g, this.endingStr3, (int)this.monTileLeft.Width, this.scr_height / 2 - bottomHeight / 2, (int)this.dialogTextWidth, 8, FONT_MENU_FONT, this.gameFont.getHeight(FONT_MENU_FONT) + 2, true);
            }
            if (this.commBottom != null)
            {
                this.g.drawImage(this.commBottom, 0, this.scr_height, 18);
                if (this.scr_width > (int)this.commBottom.Width)
                {
                    for (int k = (int)this.commBottom.Width; k < this.scr_width; k += (int)this.commBottom.Width)
                    {
                        this.g.drawImage(this.commBottom, k, this.scr_height, 18);
                    }
                }
            }
            this.touchBoxLocX[2] = 0;
            this.touchBoxLocY[2] = 0;
            this.touchBoxSizeX[2] = this.scr_width;
            this.touchBoxSizeY[2] = this.scr_height;
            this.touchBoxNum = 3;
        }

        /// <summary>
        /// Draws key configuration: the action label at mid-screen, the two bound key names beside
        /// it, and in sub-state 2 a boxed message.
        /// </summary>
        private void drawKeyConfig()
        {
            drawGradient();

            this.g.setColor(13160608);
            this.drawMenuHeader(this.text[145]);
            int fontHeight = this.gameFont.getHeight(FONT_MENU_FONT);
            this.drawSelectionHighlighter(this.scr_height / 2 + fontHeight / 2, fontHeight, 0, 13160608);
            // The names get 30% of the width each with a 10% gap between them, so a width of 240
            // places the left name at 120 - 12 - 72 = 36 and the right one at 132.
            int nameWidth = this.scr_width * 30 / 100;
            int nameGap = this.scr_width * 10 / 100;
            switch ((int)this.gameSubState)
            {
                case 0:
                    // Sub-states 0 and 1 differ only in the colour of the action label.
                    this.g.setColor(7829367);
                    this.gameFont.drawString(this.g, this.keyLabels[(int)this.keyConfigIndex], 0, this.scr_height / 2, this.scr_width, 8, FONT_MENU_FONT);
                    // When keyConfigIndex equals keyActions.Length the label is drawn without key
                    // names, so keyLabels needs one more entry than keyActions.
                    if (this.keyConfigIndex != this.keyActions.Length)
                    {
                        // The first binding is drawn left of centre below the label and the second
                        // right of centre above it. resetClip after each scrolled name restores
                        // the full clip before the next draw.
                        this.gameFont.drawStringScrolled(this.g, this.getKeyName(this.keyActions[(int)this.keyConfigIndex][0]), this.scr_width / 2 - nameGap / 2 - nameWidth, this.scr_height / 2 + this.gameFont.getHeight(FONT_MENU_FONT) + 6, nameWidth, 8, FONT_MENU_FONT, this.runCounter, 20, 5);
                        this.resetClip();
                        this.gameFont.drawStringScrolled(this.g, this.getKeyName(this.keyActions[(int)this.keyConfigIndex][1]), this.scr_width / 2 + nameGap / 2, this.scr_height / 2 - (this.gameFont.getHeight(FONT_MENU_FONT) + 6), nameWidth, 8, FONT_MENU_FONT, this.runCounter, 20, 5);
                        this.resetClip();
                    }
                    break;
                case 1:
                    this.g.setColor(13160608);
                    this.gameFont.drawString(this.g, this.keyLabels[(int)this.keyConfigIndex], 0, this.scr_height / 2, this.scr_width, 8, FONT_MENU_FONT);
                    if (this.keyConfigIndex != this.keyActions.Length)
                    {
                        this.gameFont.drawStringScrolled(this.g, this.getKeyName(this.keyActions[(int)this.keyConfigIndex][0]), this.scr_width / 2 - nameGap / 2 - nameWidth, this.scr_height / 2 + this.gameFont.getHeight(FONT_MENU_FONT) + 6, nameWidth, 8, FONT_MENU_FONT, this.runCounter, 20, 5);
                        this.resetClip();
                        this.gameFont.drawStringScrolled(this.g, this.getKeyName(this.keyActions[(int)this.keyConfigIndex][1]), this.scr_width / 2 + nameGap / 2, this.scr_height / 2 - (this.gameFont.getHeight(FONT_MENU_FONT) + 6), nameWidth, 8, FONT_MENU_FONT, this.runCounter, 20, 5);
                        this.resetClip();
                    }
                    break;
                case 2:
                    // text[151] and text[152] are joined with a space and passed through
                    // readTaggedString before wrapping.
                    string text = this.readTaggedString(this.text[151] + " " + this.text[152]);
                    string[] lines = this.gameFont.splitString(text, this.scr_width * 80 / 100, FONT_MENU_FONT);
                    this.g.setColor(0);
                    // The box starts 5 pixels above the text block and is the block height plus 20
                    // tall, 80% of the screen wide and centred.
                    this.g.fillRect(this.scr_width / 2 - this.scr_width * 40 / 100, this.scr_height / 2 - (this.gameFont.getHeight(FONT_MENU_FONT) + 2) * lines.Length / 2 - 5, this.scr_width * 80 / 100, (this.gameFont.getHeight(FONT_MENU_FONT) + 2) * lines.Length + 10 + 10);
                    this.g.setColor(13160608);
                    this.g.drawRect(this.scr_width / 2 - this.scr_width * 40 / 100, this.scr_height / 2 - (this.gameFont.getHeight(FONT_MENU_FONT) + 2) * lines.Length / 2 - 5, this.scr_width * 80 / 100, (this.gameFont.getHeight(FONT_MENU_FONT) + 2) * lines.Length + 10 + 10);
                    int textY = this.scr_height / 2 - (this.gameFont.getHeight(FONT_MENU_FONT) + 2) * lines.Length / 2;
                    this.gameFont.drawStringWrapped(this.g, text, this.scr_width / 2 - this.scr_width * 40 / 100 + 2, textY, this.scr_width * 80 / 100 - 4, 8, FONT_MENU_FONT, this.gameFont.getHeight(FONT_MENU_FONT) + 2, true);
                    break;
            }
            this.resetClip();
        }

        /// <summary>
        /// Draws the game-over header and its centred menu, with one full-screen touch box.
        /// </summary>
        private void drawGameOver()
        {
            drawGradient();
            this.g.setColor(13160608);
            this.drawMenuHeader(this.text[101]);
            this.drawMenuSelection(this.selectionItems, 0, this.scr_height / 2, (int)this.selectionIndex, 2, 0, 9868950, 13160608);
            this.touchBoxLocX[2] = 0;
            this.touchBoxLocY[2] = 0;
            this.touchBoxSizeX[2] = this.scr_width;
            this.touchBoxSizeY[2] = this.scr_height;
            this.touchBoxNum = 3;
        }

        /// <summary>
        /// Draws the prologue, text[0] scrolled vertically by prologueYPos inside the monitor
        /// panel, clipped to its interior, with the tiled bottom image and a full-screen touch box.
        /// </summary>
        private void drawPrologue()
        {
            int bottomHeight = (this.commBottom != null) ? this.commBottom.Height : 0;
            // The full-screen clip is set first so the black fill and the monitor frame are not
            // cut by an earlier clip.
            this.g.setClip(0, 0, this.scr_width, this.scr_height);
            this.g.setColor(0);
            this.g.fillRect(0, 0, this.scr_width, this.scr_height);
            this.drawMonitor(0, 0, this.scr_width, this.scr_height - bottomHeight);
            this.g.setColor(13160608);
            int x = (int)(this.monTileLeft.Width + 2);
            int y = (int)this.monTileTop.Height;
            // The clip excludes a tile width plus 2 on each side, and the text wraps to this same
            // width.
            int clipWidth = this.scr_width - ((int)(this.monTileLeft.Width + 2) * 2);
            int clipHeight = this.scr_height - bottomHeight - (int)this.monTileTop.Height * 2;
            this.g.setClip(x, y, clipWidth, clipHeight);
            string text = this.text[0];
            string[] lines = this.gameFont.splitString(text, this.scr_width - ((int)(this.monTileLeft.Width + 2) * 2), FONT_MENU_FONT);
            int lineOffset = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                // Only lines near the window are drawn: from one line height above the top tile
                // down to the top of the bottom image. lineOffset equals i times the line height,
                // matching the test.
                if ((int)this.prologueYPos + i * (this.gameFont.getHeight(FONT_MENU_FONT) + 2) >= (int)this.monTileTop.Height - (this.gameFont.getHeight(FONT_MENU_FONT) + 2) && (int)this.prologueYPos + i * (this.gameFont.getHeight(FONT_MENU_FONT) + 2) < (int)this.monTileTop.Height + this.scr_height - bottomHeight - (int)this.monTileTop.Height)
                {
                    this.gameFont.drawString(this.g, lines[i], 0, (int)this.prologueYPos + lineOffset, this.scr_width, 8, FONT_MENU_FONT);
                }
                lineOffset += this.gameFont.getHeight(FONT_MENU_FONT) + 2;
            }
            this.resetClip();
            if (this.commBottom != null)
            {
                this.g.drawImage(this.commBottom, 0, this.scr_height, 18);
                if (this.scr_width > (int)this.commBottom.Width)
                {
                    for (int j = (int)this.commBottom.Width; j < this.scr_width; j += (int)this.commBottom.Width)
                    {
                        this.g.drawImage(this.commBottom, j, this.scr_height, 18);
                    }
                }
            }
            this.touchBoxLocX[2] = 0;
            this.touchBoxLocY[2] = 0;
            this.touchBoxSizeX[2] = this.scr_width;
            this.touchBoxSizeY[2] = this.scr_height;
            this.touchBoxNum = 3;
        }

        /// <summary>
        /// Draws a three-row debug menu: complete a stage, pick a start area and unlock all items.
        /// The selected row uses a different colour from the others.
        /// </summary>
        private void drawCheat()
        {
            this.g.setColor(0);
            this.g.fillRect(0, 0, this.scr_width, this.scr_height);
            if ((int)this.selectionIndex == 0)
            {
                this.g.setColor(16776960);
            }
            else
            {
                this.g.setColor(16711680);
            }
            this.gameFont.drawString(this.g, "COMPLETE MISSION:", 0, this.scr_height / 4, this.scr_width, 8, FONT_MENU_FONT);
            // When the current stage's bit 0 flag is set, the stage number is drawn in a third
            // colour instead of the row colour.
            if ((stage_flg[(int)stage_no] & 1) != 0)
            {
                this.g.setColor(65280);
            }
            this.gameFont.drawString(this.g, string.Concat((int)stage_no), 0, this.scr_height / 4 + this.gameFont.getHeight(FONT_MENU_FONT), this.scr_width, 8, FONT_MENU_FONT);
            if ((int)this.selectionIndex == 1)
            {
                this.g.setColor(16776960);
            }
            else
            {
                this.g.setColor(16711680);
            }
            this.gameFont.drawString(this.g, "START AT AREA:", 0, this.scr_height / 4 * 2, this.scr_width, 8, FONT_MENU_FONT);
            // The area line shows the index in parentheses followed by areaName at that index.
            this.gameFont.drawString(this.g, string.Concat(new object[]
		{
			"(",
			(int)this.cheatArea,
			") ",
			this.areaName[(int)this.cheatArea]
		}), 0, this.scr_height / 4 * 2 + this.gameFont.getHeight(FONT_MENU_FONT), this.scr_width, 8, FONT_MENU_FONT);
            if ((int)this.selectionIndex == 2)
            {
                // When the item row is selected its colour shows whether every entry of
                // item_list[0] and the listed entries of rows 1 to 3 equal 1.
                bool allUnlocked = true;
                for (int i = 0; i < item_list[0].Length; i++)
                {
                    if ((int)item_list[0][i] != 1)
                    {
                        allUnlocked = false;
                    }
                }
                if ((int)item_list[1][2] != 1 || (int)item_list[2][3] != 1 || (int)item_list[3][0] != 1 || (int)item_list[3][1] != 1 || (int)item_list[3][2] != 1 || (int)item_list[3][3] != 1 || (int)item_list[3][4] != 1)
                {
                    allUnlocked = false;
                }
                if (allUnlocked)
                {
                    this.g.setColor(65280);
                }
                else
                {
                    this.g.setColor(16776960);
                }
            }
            else
            {
                this.g.setColor(16711680);
            }
            this.gameFont.drawString(this.g, "UNLOCK ALL ITEMS", 0, this.scr_height / 4 * 3, this.scr_width, 8, FONT_MENU_FONT);
        }

        /// <summary>
        /// Splash step of boot: loads the logo and loading images once and waits 3000 ms from the
        /// first call. Then it reads options, key settings and text and moves to state 23.
        /// </summary>
        private void runInitGame()
        {
            long tickCount;
            if (this.fennefenLogo == null)
            {
                try
                {
                    this.fennefenLogo = createImageFromResource("fennefen_logo.png");
                    this.imgLoad = createImageFromResource("loading.png");
                }
                catch (Exception ex)
                {
                    // A load failure is only printed, so the method keeps running with the images
                    // left null.
                    print("load fennefen logo: " + ex);
                }
            }
            // The first call stores the start time; 0 marks it as not yet set.
            if (inTime == 0L)
            {
                inTime = Environment.TickCount;
            }
            tickCount = Environment.TickCount;
            nowTime = tickCount;

            // Elapsed milliseconds since the first call. Nothing further happens while the screen
            // size is flagged invalid, so the splash stays until it is valid.
            if ((long)((ulong)nowTime - (ulong)inTime) > 3000 && !this.invalidScreenSize)
            {
                // Reads 93 bytes of option data. A value of -2 in entry 5 makes the key bindings
                // reset instead of being loaded.
                this.option_data = this.readTimes((int)93, "option_data");
                if (option_data[5] == -2)
                    resetKeys();
                else
                    getKeyConfig();

                // Entry 4 holds the language. -1 means none is stored, so language 0 is used and
                // written back, so later boots take the other branch.
                if ((int)this.option_data[4] == -1)
                {
                    this.language = 0;
                    this.text = new string[188];
                    this.loadText(this.text, "all.txt", 1, (int)188);
                    this.loadText(this.bootText, "boot.txt", 1, BootConstants.ITEM_COUNT);
                    this.option_data[4] = 0;
                    this.writeTimes(this.option_data, "option_data");
                    this.questionTitle = this.text[139];
                    // The title drops the last two characters of text[139], so that string must
                    // have at least two characters.
                    this.questionTitle = this.questionTitle.Substring(0, this.questionTitle.Length - 2);
                    this.questionStr = this.text[170];
                    this.gameState = 23;
                    this.prevGameState = 0;
                }
                else
                {
                    this.languageSelected = this.option_data[4];
                    this.language = this.languageSelected;
                    this.text = new string[188];
                    this.loadText(this.text, "all.txt", 1, (int)188);
                    this.loadText(this.bootText, "boot.txt", 1, BootConstants.ITEM_COUNT);
                    this.questionTitle = this.text[139];
                    this.questionTitle = this.questionTitle.Substring(0, this.questionTitle.Length - 2);
                    this.questionStr = this.text[170];
                    this.gameState = 23;
                    this.prevGameState = 0;
                }
                // Clearing the logo lets it be collected; a later call would find it null and load
                // it again.
                this.fennefenLogo = null;
                this.CollectGarbage();
            }
        }

        /// <summary>
        /// Loading screen state. Sub-state 0 sets up a 9-step progress count with both soft labels
        /// hidden. Sub-state 1 loads game data, loads saves and title images, then switches to
        /// state 1.
        /// </summary>
        private void runLoading()
        {
            switch ((int)this.gameSubState)
            {
                case 0:
                    this.initProgress(this.bootText[0], 9);
                    this.setSoftLabel(1, -1);
                    this.setSoftLabel(2, -1);
                    this.gameSubState = 1;
                    return;
                case 1:
                    // The data tables load only on the first pass. Later passes use a 2-step
                    // progress count because only the save read and sprite reset remain.
                    if (this.first_exec == 0)
                    {
                        this.initProgress(this.bootText[0], 9);
                        // The updateProgress calls in this branch, plus the two after it, total 9,
                        // matching the count from initProgress.
                        this.updateProgress();
                        this.option_data = this.readTimes(93, "option_data");
                        this.loadImage();
                        this.image_extra[0] = createImageFromResource("face_heiry.png");
                        this.image_extra[1] = createImageFromResource("face_leader.png");
                        this.updateProgress();
                        this.event_list = this.loadBinalyShort(281, 7);
                        this.updateProgress();
                        short[][] tutorialEvents = this.loadShortData("event_list_tutorial.dat", 7);
                        // Tutorial events are appended after the main event list. The patches
                        // below use fixed indexes into the merged list, so it must hold at least
                        // 30 entries.
                        short[][] mergedEvents = new short[this.event_list.Length + tutorialEvents.Length][];
                        Array.Copy(this.event_list, 0, mergedEvents, 0, this.event_list.Length);
                        Array.Copy(tutorialEvents, 0, mergedEvents, this.event_list.Length, tutorialEvents.Length);
                        this.event_list = mergedEvents;
                        this.event_list[22][2] = -2;
                        this.event_list[27][2] = -2;
                        this.event_list[29][2] = -3;
                        this.event_list[26][1] = 1;
                        this.event_list[26][4] = 34;
                        this.updateProgress();
                        this.clear_item = this.spdLoadData("biob", 270);
                        sbyte[] expData = this.spdLoadData("biob", 299);
                        this.i0 = 0;
                        // i0 is an sbyte counter. These loops read 2 bytes per value from the
                        // loaded resource through spdByteToLong.
                        while ((int)this.i0 < 9)
                        {
                            exp_tbl[(int)this.i0] = (short)this.spdByteToLong(expData, (int)this.i0 * 2, (int)2);
                            this.i0 = (sbyte)(this.i0 + 1);
                        }
                        item_tbl = this.loadBinaly(302, 2);
                        pl_img_offset = this.loadBinaly(283, 2);
                        pl_swing = this.loadBinaly(284, 8);
                        pl_roll = this.loadBinaly(285, 8);
                        player_weapon = this.loadBinaly(287, 9);
                        player_wp_speed = this.loadBinalyShort(288, 8);
                        weapon_lim = this.spdLoadData("biob", 298);
                        wire_img_offset_idx = this.loadBinalyShort(295, 2);
                        wire_img_offset = this.spdLoadData("biob", 294);
                        this.updateProgress();
                        enemy_weapon = this.loadBinaly(286, 5);
                        sbyte[] bulletPosData = this.spdLoadData("biob", 289);
                        this.i0 = 0;
                        while ((int)this.i0 < 18)
                        {
                            core_bullet_rand_posi[(int)this.i0] = (short)this.spdByteToLong(bulletPosData, (int)this.i0 * 2, (int)2);
                            this.i0 = (sbyte)(this.i0 + 1);
                        }
                        tbl_sin = this.spdLoadData("biob", 296);
                        tbl_tm = this.spdLoadData("biob", 297);
                        enemy_data = this.loadBinalyShort(279, 18);
                        gene_area = this.loadBinalyShort(280, 4);
                        enemy_img_st_idx = this.loadBinalyShort(291, 2);
                        sbyte[] enemyImgData = this.spdLoadData("biob", 290);
                        // Entry count is half the resource's byte length. Since i0 is an sbyte,
                        // the loop can only reach i1 when i1 is at most 127.
                        this.i1 = enemyImgData.Length >> 1;
                        this.enemy_img_st = new short[this.i1];
                        this.i0 = 0;
                        while ((int)this.i0 < this.i1)
                        {
                            this.enemy_img_st[(int)this.i0] = (short)this.spdByteToLong(enemyImgData, (int)this.i0 * 2, (int)2);
                            this.i0 = (sbyte)(this.i0 + 1);
                        }
                        em_img_offset_idx = this.loadBinalyShort(293, 2);
                        em_img_offset = this.spdLoadData("biob", 292);
                        this.updateProgress();
                        codesize = this.spdLoadData("biob", 303);
                        this.i0 = 0;
                        // Script resources are numbered 304 to 387. A missing one returns null and
                        // leaves its slot unset, and each script packs 4 bytes per int, ignoring
                        // leftover bytes.
                        while ((int)this.i0 < 84)
                        {
                            sbyte[] script = this.spdLoadData("biob", 304 + (int)this.i0);
                            if (script != null)
                            {
                                this.i2 = script.Length / 4;
                                this.enemy_script[(int)this.i0] = new int[this.i2];
                                this.i1 = 0;
                                while (this.i1 < this.i2)
                                {
                                    this.enemy_script[(int)this.i0][(int)this.i1] = (int)this.spdByteToLong(script, (int)this.i1 * 4, (int)4);
                                    this.i1++;
                                }
                            }
                            this.i0 = (sbyte)(this.i0 + 1);
                        }
                        this.updateProgress();
                        // Marks the tables as loaded so re-entering this state skips them.
                        this.first_exec = 1;
                    }
                    else
                    {
                        this.initProgress(this.bootText[0], 2);
                    }
                    // Saved progress, when present, is kept and flagged for the title screen to
                    // offer loading.
                    sbyte[] saveData = this.readTimes(65, "save_data");
                    if (saveData != null)
                    {
                        load_game = 1;
                        save_data = saveData;
                    }
                    this.updateProgress();
                    this.offSprite();
                    this.updateProgress();
                    this.setSoftLabel(1, 0);
                    this.setSoftLabel(2, 3);

                    if (this.titleImage == null)
                    {
                        this.titleImage = createImageFromResource("title.png");
                    }
                    if (this.titleLogo == null)
                    {
                        this.titleLogo = createImageFromResource("fennefen_2008.png");
                    }
                    if (this.titleAnim == null)
                    {
                        // The array is created once, but its three frames are reloaded from
                        // resources on every pass.
                        this.titleAnim = new CCImage[3];
                    }
                    for (int i = 0; i < this.titleAnim.Length; i++)
                    {
                        this.titleAnim[i] = createImageFromResource("title" + i + ".png");
                    }
                    this.titleIntro = true;
                    this.introPercentage = 0;
                    // The in-game header and tiles are dropped before garbage collection so their
                    // memory is freed while the title runs.
                    this.inGameHeader = null;
                    this.inGameTileLeft = null;
                    this.inGameTileRight = null;
                    this.inGameTileMiddle = null;
                    this.CollectGarbage();
                    this.gameState = 1;
                    this.gameSubState = 1;
                    this.titleLastIndex = 0;
                    return;
            }
        }

        /// <summary>
        /// Starts a progress sequence of cnt steps with the counter at 0 and sprites turned off.
        /// </summary>
        private void initProgress(string str, int cnt)
        {
            this.offSprite();
            this.maxLoadCount = (sbyte)cnt;
            this.loadCounter = 0;
        }

        private void updateProgress()
        {
            // Counts one loading step, then calls repaint and serviceRepaints so the progress can
            // be drawn before the next load begins.
            this.loadCounter += 1;
            this.repaint();
            this.serviceRepaints();
        }

    }
}

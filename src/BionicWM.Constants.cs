namespace Bionic
{
    /// <summary>
    /// Names that gameMain uses for sprite slots and fields, player states and images, enemy-list
    /// columns, item rows and game states; each has the value that the rest of the code writes as a
    /// literal in the same place.
    /// </summary>
    public partial class BionicWM
    {
        const int SOFT_KEY_NONE = -1;

        const int GAME_STATE_GAME = 2;
        const int GAME_STATE_INGAME_PROCESS = 3;
        const int GAME_STATE_LOADING = 10;
        const int GAME_STATE_PAUSE = 12;
        const int GAME_STATE_GAMEOVER = 20;

        // Tile size in pixels.
        const int TW = 15;
        const int TH = 15;

        // Sprite slots.
        const int SPR_IDX_ENEMY_START = 40;
        const int SPR_IDX_EWS = 80;
        const int SPR_IDX_WP_START = 86;
        const int SPR_IDX_WIRE = 91;
        const int SPR_IDX_PLAYER = 92;

        // Sprite fields.
        const int SPR_IDX_VISIBLE = 0;
        const int SPR_IDX_GIF_TYPE = 4;
        const int SPR_IDX_GIF_OFFSET_X = 9;
        const int SPR_IDX_GIF_OFFSET_Y = 10;
        const int SPR_IDX_PLUS_X = 11;
        const int SPR_IDX_PLUS_Y = 12;
        const int SPR_IDX_VELOCITY_X = 14;
        const int SPR_IDX_VELOCITY_Y = 15;
        const int SPR_VISIBLE_VISIBLE = 1;
        const int SPR_HALF_ZOOM = 1;

        const int PL_DIR_LEFT = 0;
        const int PL_DIR_RIGHT = 1;

        // Player states, one bit each.
        const int PL_ST_STAND = 1;
        const int PL_ST_WALK = 2;
        const int PL_ST_CROUCH = 4;
        const int PL_ST_SWING = 8;
        const int PL_ST_ATTACK = 16;
        const int PL_ST_CLIMB = 32;
        const int PL_ST_FALL = 64;
        const int PL_ST_JUMP = 0x80;
        const int PL_ST_DAMAGE = 256;
        const int PL_ST_DIE_1 = 512;
        const int PL_ST_ROLL = 1024;
        const int PL_ST_PARAFALL = 0x20000;

        // Player images; a right-facing image is the left one plus 1.
        const int PL_IMG_STAND_LEFT = 1;
        const int PL_IMG_STAND_RIGHT = 2;
        const int PL_IMG_WALK_1_LEFT = 3;
        const int PL_IMG_CROUCH_LEFT = 7;
        const int PL_IMG_STAND_ON_WIRE_LEFT = 27;
        const int PL_IMG_STAND_ON_WIRE_RIGHT = 28;

        // enemy_list columns.
        const int ENEMY_LIST_SPRITEID_LEFT = 4;
        const int ENEMY_LIST_SPRITEID_RIGHT = 5;
        const int ENEMY_LIST_PRE_X = 8;
        const int ENEMY_LIST_PRE_Y = 9;
        const int ENEMY_LIST_LIFE = 11;
        const int ENEMY_LIST_DAMAGE_COUNT = 18;
        const int FIRE_STAT = 23;

        // item_list rows.
        const int ITEM_LIST_TYPE_WEAPON = 0;
        const int ITEM_LIST_TYPE_PEACE = 1;
        const int ITEM_LIST_TYPE_VOLATILE = 3;
    }
}

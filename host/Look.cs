// The start's text screen: what the player would see, read from the scripts' own state and UI texts.
// On the map: the world or level buttons; in a level: the grid (top row first), moves, goals, target shape, next colour,
// the tutorial's hand and line.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;
using Object = UnityEngine.Object;

/// <summary>
/// Builds its text fresh from the live scene on each call and keeps no state between calls. Screen
/// is the entry point: it writes the scene name, then either the level view or the map view, and
/// always ends with Messages.
/// </summary>
public static class Look
{
    /// A level's grid is on screen, over the map.
    public static bool InLevel()
    {
        XManager xm = Object.FindObjectOfType<XManager>();
        // A level counts as showing only once XManager holds at least one grid cell, so an
        // XManager with an empty GridCells list still reads as the map.
        return xm != null && xm.GridCells.Count > 0;
    }

    public static string Screen()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        // The GUI button labels are listed only while a TestIntenseVibration exists, so other
        // scenes never print them.
        if (GUILayout.Buttons.Count > 0 && Object.FindObjectOfType<TestIntenseVibration>() != null)
        {
            sb.AppendLine("gui buttons: " + string.Join(" | ", GUILayout.Buttons));
        }
        WorldManager wm = Object.FindObjectOfType<WorldManager>();
        XManager xm = Object.FindObjectOfType<XManager>();
        // If there is no level and no WorldManager, only the scene line and the Messages part are
        // written.
        bool inLevel = InLevel();
        if (inLevel)
        {
            Level(sb, xm);
        }
        else if (wm != null)
        {
            Map(sb, wm);
        }
        Messages(sb, inLevel);
        return sb.ToString();
    }

    static void Map(StringBuilder sb, WorldManager wm)
    {
        // The map's state is in private fields, read through Inspector.Get by name. A null world
        // array means the map has not been filled yet.
        var worlds = (World[])Inspector.Get(wm, "_Worlds");
        if (worlds == null)
        {
            sb.AppendLine("map: loading");
            return;
        }
        var back = (WorldBackButton)Inspector.Get(wm, "backButton");
        var selected = (World)Inspector.Get(wm, "selectedWorld");
        // A selected world with the back button in Level mode lists that world's levels. Otherwise
        // the worlds themselves are listed.
        if (back.Mode == WorldManager.WorldBtnMode.Level && selected != null)
        {
            sb.AppendLine("map: world " + selected.WorldNum + " levels");
            LevelStat[] levels = selected._LevelStatM_.levels_;
            for (int l = 0; l < levels.Length; l++)
            {
                LevelStat s = levels[l];
                sb.Append("  level " + l + ": " + (selected.CheckLevelUnlocked(l) ? "unlocked" : "locked"));
                sb.Append(s.levelAcheived ? ", completed" : "");
                // A null starValue prints as empty brackets, so a level with no stars gives "stars
                // 0 []".
                sb.Append(", stars " + s.numberOfStarsAchieved + " [" + string.Join(",", s.starValue ?? new List<int>()) + "]");
                sb.AppendLine(selected._LevelStatM_.GetDream(l) != null ? ", dream" : "");
            }
        }
        else
        {
            sb.AppendLine("map: worlds");
            foreach (World w in worlds)
            {
                // Progress is always shown out of 8, the number of levels in each world.
                sb.AppendLine("  world " + w.WorldNum + ": " + (w.Unlocked ? "unlocked" : "locked") + ", " + (w.Purchased ? "purchased" : "not purchased")
                    + ", completed " + w.WorldProgress + "/8");
            }
        }
    }

    /// <summary>
    /// Each cell becomes two characters: the state, then the seed. For example, a plain cell
    /// holding a colour 1 seed gives " b" (space, then 'a' + 1).
    /// </summary>
    static string Token(GridCell cell)
    {
        char state;
        switch ((XManager.GridStateNumbers)cell.gridState)
        {
            case XManager.GridStateNumbers.Bubble: state = 'o'; break;
            case XManager.GridStateNumbers.Empty: state = 'x'; break;
            case XManager.GridStateNumbers.Block: state = '#'; break;
            case XManager.GridStateNumbers.Glass_01: state = '1'; break;
            case XManager.GridStateNumbers.Glass_02: state = '2'; break;
            case XManager.GridStateNumbers.Glass_03: state = '3'; break;
            case XManager.GridStateNumbers.Rotation_0: state = '@'; break;
            case XManager.GridStateNumbers.Slide_Left: state = '<'; break;
            case XManager.GridStateNumbers.Slide_Right: state = '>'; break;
            // Any state not listed here, including the plain one, prints as a space.
            default: state = ' '; break;
        }
        // A seed that has a bubble, or is about to get one, shows 'o' whatever the grid state is.
        if (cell._X_ != null && (cell._X_.hasBubble || cell._X_.isGoingToHaveBubble))
        {
            state = 'o';
        }
        char seed = cell._X_ != null ? (char)('a' + cell._X_.colourX) : '.';
        return state + seed.ToString();
    }

    static void Level(StringBuilder sb, XManager xm)
    {
        RoundManager rm = Object.FindObjectOfType<RoundManager>();
        RoundManagerChecks rmc = rm.GetComponent<RoundManagerChecks>();
        sb.AppendLine("level: world " + rm.WorldID + " level " + rm.LevelID + ", moves left " + rmc.swipeCount);
        var grid = (GridLevel)Inspector.Get(xm, "_GridLevel");
        sb.AppendLine("grid (top row first; seed colour a-d or '.', state: ' ' normal, o bubble, x empty, # block, 1-3 glass, @ rotation, < > slide):");
        // Rows run from RowCount - 1 down to 0, so row 0 is printed last, at the bottom. With 5
        // rows the order is 4, 3, 2, 1, 0. A missing cell prints as "??".
        for (int r = grid.RowCount - 1; r >= 0; r--)
        {
            var row = new List<string>();
            for (int c = 0; c < grid.ColCount; c++)
            {
                GridCell cell = grid.FindCell(r, c);
                row.Add(cell == null ? "??" : Token(cell));
            }
            sb.AppendLine("  " + r + " |" + string.Join(" ", row) + "|");
        }
        Goal goal = Object.FindObjectOfType<Goal>();
        if (goal != null && goal._Goals != null)
        {
            var goals = new List<string>();
            for (int i = 0; i < goal._Goals.Length; i++)
            {
                var text = (Text)Inspector.Get(goal._Goals[i], "goalText");
                // Goals are lettered by index (a, b, ...). An inactive goal shows "-", and " (in
                // ice)" is added while iceComplete is false.
                goals.Add((char)('a' + i) + ": " + (goal._Goals[i].gameObject.activeInHierarchy ? text.text : "-") + (goal._Goals[i].iceComplete ? "" : " (in ice)"));
            }
            sb.AppendLine("goals: " + string.Join(", ", goals));
        }
        UITargetShape target = Object.FindObjectOfType<UITargetShape>();
        if (target != null)
        {
            var name = (Text)Inspector.Get(target, "_ShapeName");
            sb.AppendLine("target shape: " + (name != null && name.gameObject.activeInHierarchy ? name.text : "-"));
        }
        // The next colour is printed only while seeds are showing (showingXs is not empty).
        if (xm.showingXs.Count > 0)
        {
            sb.AppendLine("next colour: " + (char)('a' + xm.NextCol));
        }
        Hint(sb, xm);
        Tutorial(sb, xm, grid);
    }

    /// The tutorial's guide while it shows: the cell under its hand and the cells its line has reached.
    static void Tutorial(StringBuilder sb, XManager xm, GridLevel grid)
    {
        XLineTut tut = Object.FindObjectOfType<XLineTut>();
        if (tut == null)
        {
            return;
        }
        // The match radius is 40% of the distance between cells (0,0) and (0,1). With a spacing of
        // 1.5, near is 0.6, and since 0.6 + 0.6 < 1.5 no point can fall within near of two cells
        // that far apart.
        float near = 0.4f * Vector2.Distance(grid.FindCell(0, 0).background.position, grid.FindCell(0, 1).background.position);
        if (tut._UITut.hand.gameObject.activeInHierarchy)
        {
            // The hand's position is used directly as a world point. The line's points, further
            // down, are screen coordinates and go through cam.ScreenToWorldPoint first.
            GridCell cell = CellAt(xm, tut._UITut.hand.position, near);
            sb.AppendLine("tutorial hand: " + (cell == null ? "between cells" : cell.row + "," + cell.column));
        }
        var line = (VectorLine)Inspector.Get(tut, "line");
        if (line != null && line.active)
        {
            var cells = new List<string>();
            foreach (Vector2 point in line.points2)
            {
                GridCell cell = CellAt(xm, tut.cam.ScreenToWorldPoint(point), near);
                // Only repeats in a row are dropped, so points over 0,0 0,0 0,1 0,0 give "0,0 0,1
                // 0,0".
                if (cell != null && (cells.Count == 0 || cells[cells.Count - 1] != cell.row + "," + cell.column))
                {
                    cells.Add(cell.row + "," + cell.column);
                }
            }
            sb.AppendLine("tutorial line: " + string.Join(" ", cells));
        }
    }

    /// The cell whose background is within `near` of the point on the screen's plane, or null.
    static GridCell CellAt(XManager xm, Vector3 point, float near)
    {
        // The first cell in GridCells order that lies within near wins. The distance is taken in
        // 2D, so z is ignored.
        foreach (GridCell cell in xm.GridCells)
        {
            if (Vector2.Distance(cell.background.position, point) < near)
            {
                return cell;
            }
        }
        return null;
    }

    /// The seeds of the latest hint: those whose animator entered "ShowHint" last.
    static void Hint(StringBuilder sb, XManager xm)
    {
        var hinted = new List<GridCell>();
        // A state entered later has run for less of its clip, so the smallest normalizedTime marks
        // the latest hint.
        float latest = float.MaxValue;
        foreach (GridCell cell in xm.GridCells)
        {
            if (cell._X_ == null || cell._X_._Animator == null)
            {
                continue;
            }
            AnimatorStateInfo info = cell._X_._Animator.GetCurrentAnimatorStateInfo(0);
            if (info.IsName("ShowHint"))
            {
                latest = Math.Min(latest, info.normalizedTime);
                hinted.Add(cell);
            }
        }
        // Cells more than 0.1 past the latest hint are dropped as belonging to an older hint. For
        // times 0.3, 0.35 and 1.2, latest is 0.3, so the cells at 0.3 and 0.35 stay and the one at
        // 1.2 goes.
        hinted.RemoveAll(c => c._X_._Animator.GetCurrentAnimatorStateInfo(0).normalizedTime > latest + 0.1f);
        // When no seed is in ShowHint, the list is empty and no hint line is written.
        if (hinted.Count > 0)
        {
            sb.AppendLine("hint: " + string.Join(" ", hinted.ConvertAll(c => c.row + "," + c.column)));
        }
    }

    static void Messages(StringBuilder sb, bool inLevel)
    {
        var open = new List<string>();
        foreach (GameObject go in EngineLoop.LiveObjects())
        {
            Button b = go.GetComponent<Button>();
            // A button is listed by its object name only if it is active, interactable and has a
            // parent, and neither it nor its parent is tagged "World". This leaves out root
            // buttons and the map's world buttons.
            if (b != null && go.activeInHierarchy && b.interactable && b.transform.parent != null && b.transform.parent.tag != "World" && go.tag != "World")
            {
                open.Add(go.name);
            }
        }
        sb.AppendLine("buttons: " + string.Join(", ", open));
        GameGUI gui = Object.FindObjectOfType<GameGUI>();
        // menuOpen is a private field, unboxed here as a bool.
        if (gui != null && (bool)Inspector.Get(gui, "menuOpen"))
        {
            sb.AppendLine("menu: open (game paused)");
        }
        // The heroine that is showing: the level's, or the map's.
        RUYA heroine = inLevel ? (RUYA)Object.FindObjectOfType<RuyaInGame>() : Object.FindObjectOfType<RuyaInWorld>();
        var anim = heroine == null ? null : (Animator)Inspector.Get(heroine, "_Anim");
        if (anim != null && anim.gameObject.activeInHierarchy)
        {
            int onHorn = 0;
            foreach (Flower f in heroine.GetComponentsInChildren<Flower>())
            {
                // A flower counts only when isOnHorn is set and its sprite image object is active
                // itself (activeSelf, so its parents' state does not matter).
                onHorn += f.isOnHorn && ((Image)Inspector.Get(f, "FlowerTypeSpriteImage")).gameObject.activeSelf ? 1 : 0;
            }
            // The state names of animator layers 0 and 1 are both printed.
            sb.AppendLine("heroine (" + heroine.GetType().Name + "): " + anim.GetCurrentAnimatorStateInfo(0).Name + " / " + anim.GetCurrentAnimatorStateInfo(1).Name
                + ", flowers on the horn " + onHorn);
        }
        DreamParent dreams = Object.FindObjectOfType<DreamParent>();
        if (dreams != null)
        {
            var show = (Transform)Inspector.Get(dreams, "dreamShowParent");
            // Each child under dreamShowParent is a dream being played, printed with its
            // animator's "dream" integer.
            foreach (Transform t in show)
            {
                TheDream dream = t.GetComponent<TheDream>();
                sb.AppendLine("dream playing: " + t.name + ", dream " + dream._Anim_.GetInteger("dream"));
            }
        }
        var sounds = new List<string>();
        // This is a second pass over the live objects, for playing sources that have a clip.
        // Volume prints with two decimals, so 0.5 becomes "0.50".
        foreach (GameObject go in EngineLoop.LiveObjects())
        {
            AudioSource a = go.GetComponent<AudioSource>();
            if (a != null && a.isPlaying && a.clip != null)
            {
                sounds.Add(go.name + ": " + a.clip.name + " at " + a.volume.ToString("0.00"));
            }
        }
        if (sounds.Count > 0)
        {
            sb.AppendLine("sound: " + string.Join(", ", sounds));
        }
        CrossPlatformSavingBtn saving = Object.FindObjectOfType<CrossPlatformSavingBtn>();
        if (saving != null && saving.tickImage.activeSelf)
        {
            sb.AppendLine("online: saved (tick)");
        }
        ErrorMessageInstance error = Object.FindObjectOfType<ErrorMessageInstance>();
        if (error != null)
        {
            Text t = error.GetComponentInChildren<Text>();
            // An error message is shown only if its Text object is active and the text is not
            // empty.
            if (t != null && t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text))
            {
                sb.AppendLine("message: " + t.text);
            }
        }
    }
}

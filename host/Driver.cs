// The start's input side: each command of the text interface becomes pointer, key, button or slider input
// for the frame loop, followed by half a second of frames. The tests drive the game through it too.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Driver
{
    const float Settle = 0.5f;

    public static void Start(bool vibrationTest)
    {
        Scenes.Register();
        EngineLoop.RunOnLoop(() => SceneManager.LoadNow(vibrationTest ? Scenes.VibrationTest : 0));
        EngineLoop.Step();
    }

    public static void Execute(string line)
    {
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "wait":
                EngineLoop.Run(Num(a[1]));
                return;
            case "look":
                Console.Write(Look.Screen());
                return;
            case "tap":
                Tap(Int(a[1]), Int(a[2]));
                break;
            case "swipe":
                Swipe(Array.ConvertAll(a[1..], Cell));
                break;
            case "hold":
                Hold(Int(a[1]), Int(a[2]), Num(a[3]));
                break;
            case "drag":
                Drag(Int(a[1]), Int(a[2]), Int(a[3]), Int(a[4]));
                break;
            case "click":
                Click(string.Join(" ", a[1..]));
                break;
            case "slider":
                SetSlider(a[1], Num(a[2]));
                break;
            case "key":
                Key(a[1]);
                break;
            case "gui":
                GUILayout.Click(string.Join(" ", a[1..]));
                EngineLoop.Step();
                break;
            default:
                throw new ArgumentException("unknown command " + a[0]);
        }
        EngineLoop.Run(Settle);
    }

    static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static int Int(string s)
    {
        return int.Parse(s, CultureInfo.InvariantCulture);
    }

    static (int, int) Cell(string s)
    {
        string[] p = s.Split(',');
        return (Int(p[0]), Int(p[1]));
    }

    public static Vector3 CellOnScreen(int row, int col)
    {
        XManager grid = Object.FindObjectOfType<XManager>();
        GridCell cell = grid == null ? null : ((GridLevel)Inspector.Get(grid, "_GridLevel")).FindCell(row, col);
        if (cell == null)
        {
            throw new ArgumentException("no grid cell " + row + "," + col);
        }
        return Camera.main.WorldToScreenPoint(cell.background.position);
    }

    static void Pointer(Vector3 at, bool pressed)
    {
        Input.SetPointer(at, pressed);
        EngineLoop.Step();
    }

    public static void Tap(int row, int col)
    {
        Vector3 at = CellOnScreen(row, col);
        Pointer(at, true);
        EngineLoop.Step();
        Pointer(at, false);
    }

    public static void Hold(int row, int col, float seconds)
    {
        Vector3 at = CellOnScreen(row, col);
        Pointer(at, true);
        EngineLoop.Run(seconds);
        Pointer(at, false);
    }

    /// Grabs the seed at the first cell beside a rotation cell and turns it round to the second: presses on the
    /// rotation cell next to both, holds, moves out to the first cell, round the centre to the second, releases.
    public static void Drag(int row, int col, int toRow, int toCol)
    {
        XManager grid = Object.FindObjectOfType<XManager>();
        GridCell centre = grid.GridCells.Find(c => c.gridState == (int)XManager.GridStateNumbers.Rotation_0
            && Math.Abs(c.row - row) + Math.Abs(c.column - col) == 1 && Math.Abs(c.row - toRow) + Math.Abs(c.column - toCol) == 1);
        if (centre == null)
        {
            throw new ArgumentException("no rotation cell beside " + row + "," + col + " and " + toRow + "," + toCol);
        }
        Vector3 middle = CellOnScreen(centre.row, centre.column);
        Vector3 from = CellOnScreen(row, col) - middle;
        Vector3 to = CellOnScreen(toRow, toCol) - middle;
        Pointer(middle, true);
        EngineLoop.Run(0.2f);
        double start = Math.Atan2(from.y, from.x);
        double turn = Math.IEEERemainder(Math.Atan2(to.y, to.x) - start, 2 * Math.PI);
        for (int s = 0; s <= 30; s++)
        {
            double angle = start + turn * s / 30;
            Pointer(middle + new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0) * from.magnitude, true);
        }
        EngineLoop.Run(0.5f);
        Pointer(middle + to, false);
    }

    /// Presses on the first cell, moves through the others a few frames a cell, then releases.
    public static void Swipe((int row, int col)[] cells)
    {
        Vector3 at = CellOnScreen(cells[0].row, cells[0].col);
        Pointer(at, true);
        EngineLoop.Step();
        for (int i = 1; i < cells.Length; i++)
        {
            Vector3 to = CellOnScreen(cells[i].row, cells[i].col);
            for (int s = 1; s <= 6; s++)
            {
                Pointer(Vector3.Lerp(at, to, s / 6f), true);
            }
            at = to;
            EngineLoop.Step();
        }
        Pointer(at, false);
    }

    /// A visible Button by its object's name; a number is a world (or, in a world, level) button by index.
    public static void Click(string name)
    {
        Button button = null;
        if (int.TryParse(name, out int index))
        {
            WorldManager wm = Object.FindObjectOfType<WorldManager>();
            World[] worlds = wm == null ? null : (World[])Inspector.Get(wm, "_Worlds");
            // In a level the map's buttons are not on screen.
            button = worlds == null || Look.InLevel() || index >= worlds.Length ? null : worlds[index].GetComponent<Button>();
        }
        else
        {
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                Button b = go.GetComponent<Button>();
                if (go.name == name && b != null && go.activeInHierarchy)
                {
                    button = b;
                }
            }
        }
        if (button == null)
        {
            // Not a button: a pointer press on the object (the heroine and the goal statues take taps this way).
            GameObject target = GameObject.Find(name);
            if (target == null)
            {
                throw new ArgumentException("no visible button " + name);
            }
            EngineLoop.RunOnLoop(() =>
            {
                UnityEngine.EventSystems.Pointer.Down(target);
                UnityEngine.EventSystems.Pointer.Up(target);
                UnityEngine.EventSystems.Pointer.Click(target);
            });
            return;
        }
        bool ran = false;
        EngineLoop.RunOnLoop(() => ran = button.Press());
        if (!ran)
        {
            Console.WriteLine("(button " + name + " is not interactable)");
        }
    }

    public static void SetSlider(string name, float value)
    {
        GameObject go = GameObject.Find(name);
        Slider slider = go == null ? null : go.GetComponent<Slider>();
        if (slider == null)
        {
            throw new ArgumentException("no slider " + name);
        }
        EngineLoop.RunOnLoop(() => slider.value = value);
    }

    public static void Key(string key)
    {
        KeyCode code = key.Equals("space", StringComparison.OrdinalIgnoreCase) ? KeyCode.Space : (KeyCode)char.ToLowerInvariant(key[0]);
        Input.KeyDown(code);
        EngineLoop.Step();
        Input.KeyUp(code);
        EngineLoop.Step();
    }
}

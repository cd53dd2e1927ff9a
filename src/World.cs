using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A world button on the map. In level mode the same eight buttons stand for the levels of the
/// selected world: button n is level n. The look is left to WorldSelectionBTNPrefab.
/// </summary>
public class World : MonoBehaviour, SavingScript
{
    [SerializeField]
    private LevelStatManager _LevelStatM;
    public LevelStatManager _LevelStatM_ { get { return _LevelStatM; } }

    public bool hasSnow;

    /// <summary>
    /// Worlds below this number come without the purchase.
    /// </summary>
    [SerializeField]
    private int freeWorlds = 2;

    private Button _Button;
    private WorldSelectionBTNPrefab _BTNPrefab;

    private Action<World> levelComplete;
    private Action<World> openWorld;
    private Action<World> levelSelected;
    private Action playingGameEnter;
    private Action<bool> levelFinished;

    private int worldNum;
    private bool purchased;
    private WorldManager.WorldBtnMode mode = WorldManager.WorldBtnMode.World;

    internal int WorldNum { get { return worldNum; } }

    internal bool Purchased { get { return purchased || worldNum < freeWorlds; } }

    internal bool Unlocked { get { return Purchased && _LevelStatM.WorldUnlocked; } }

    /// <summary>
    /// Levels done, 0 to 8.
    /// </summary>
    internal int WorldProgress { get { return _LevelStatM.LevelsCompleted; } }

    /// <summary>
    /// Every level done with all its stars.
    /// </summary>
    private bool ThreeStarWorld
    {
        get
        {
            for (int i = 0; i < _LevelStatM.levels_.Length; i++)
            {
                if (_LevelStatM.levels_[i].numberOfStarsAchieved < 3)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Call once: it adds the click listener and reads the saves. The manager is the map that owns
    /// the buttons; the actions are its answers.
    /// </summary>
    internal void MStart(Action<World> levelComplete, Action<World> openWorld, Action<World> levelSelected, int worldNum, ref string[] numerals, Sprite image, Action playingGameEnter, Action<bool> levelFinished, Action<Button, LevelDream> dreamSelected, WorldManager manager)
    {
        this.levelComplete = levelComplete;
        this.openWorld = openWorld;
        this.levelSelected = levelSelected;
        this.worldNum = worldNum;
        this.playingGameEnter = playingGameEnter;
        this.levelFinished = levelFinished;

        _Button = GetComponent<Button>();
        _BTNPrefab = GetComponent<WorldSelectionBTNPrefab>();
        _BTNPrefab.MStart(_Button, numerals[worldNum], image, worldNum, dreamSelected);
        _Button.onClick.AddListener(ButtonClicked);

        _LevelStatM.MStart(worldNum);
        ((SavingScript)this).LoadMethod();
    }

    /// <summary>
    /// Runs once every world has had MStart: shows the button in world mode.
    /// </summary>
    internal void DelayedMStart()
    {
        ChangeMode(WorldManager.WorldBtnMode.World);
        World_LevelOpen(WorldManager.WorldBtnMode.World);
        EnableBtn(true);
    }

    /// <summary>
    /// World mode opens this world; level mode selects level WorldNum of the selected world.
    /// </summary>
    private void ButtonClicked()
    {
        if (mode == WorldManager.WorldBtnMode.World)
        {
            openWorld(this);
        }
        else if (mode == WorldManager.WorldBtnMode.Level)
        {
            levelSelected(this);
        }
    }

    internal void ChangeMode(WorldManager.WorldBtnMode newMode)
    {
        mode = newMode;
    }

    internal void EnableBtn(bool enable)
    {
        _Button.interactable = enable;
    }

    /// <summary>
    /// The previous world is complete: this one opens for play (once purchased).
    /// </summary>
    internal void ActivateWorld()
    {
        _LevelStatM.UnlockWorld();
        if (mode == WorldManager.WorldBtnMode.World)
        {
            World_LevelOpen(WorldManager.WorldBtnMode.World);
        }
    }

    /// <summary>
    /// The game was purchased.
    /// </summary>
    internal void UnlockLevel()
    {
        purchased = true;
        ((SavingScript)this).SaveMethod();
        _BTNPrefab.HasPurchased();
        World_LevelOpen(WorldManager.WorldBtnMode.World);
    }

    internal bool CheckLevelUnlocked(int level)
    {
        return Unlocked && _LevelStatM.LevelUnlocked(level);
    }

    /// <summary>
    /// Starts level `level` of this world; LevelEnded hears how it ends.
    /// </summary>
    internal void Level_Selected(int level)
    {
        _LevelStatM.LastPlayedLevel = level;
        GameControl.control._GMode.SetLevelForGame(ref _LevelStatM.levels_[level], LevelEnded);
        playingGameEnter();
        GameControl.control._GMode.BeginGame();
    }

    /// <summary>
    /// A win goes to the level complete action; a loss or leaving through the menu to the level
    /// finished action.
    /// </summary>
    private void LevelEnded(bool win, int levelNum, bool menu)
    {
        if (win)
        {
            levelComplete(this);
        }
        else
        {
            levelFinished(menu);
        }
    }

    /// <summary>
    /// World mode shows this world's state. Level mode shows level WorldNum of the given world.
    /// </summary>
    internal void World_LevelOpen(WorldManager.WorldBtnMode btnMode, LevelStatManager levels = null)
    {
        if (btnMode == WorldManager.WorldBtnMode.World || levels == null)
        {
            _BTNPrefab.LevelOpen(Purchased, _LevelStatM.AllLevelsComplete, Unlocked, WorldManager.WorldBtnMode.World, null, 0, ThreeStarWorld);
        }
        else
        {
            LevelStat level = levels.levels_[worldNum];
            _BTNPrefab.LevelOpen(true, level.levelAcheived, levels.LevelUnlocked(worldNum), btnMode, levels.GetDream(worldNum), level.numberOfStarsAchieved);
        }
    }

    internal void ShowLevel()
    {
        _BTNPrefab.ShowLevel();
    }

    internal void ShowWorld()
    {
        _BTNPrefab.ShowWorld();
    }

    internal void JustCompleted()
    {
        _BTNPrefab.JustCompleted();
    }

    internal void JustUnlocked()
    {
        _BTNPrefab.JustUnlocked();
    }

    /// <summary>
    /// Without an argument the level shows locked until its unlock animation has played.
    /// </summary>
    internal void ActivateTempUnlocked(bool unlocked = false)
    {
        _BTNPrefab.ActivateTempUnlocked(unlocked);
    }

    /// <summary>
    /// False hides the completion for the animation, true shows it; the stars are already on the
    /// petals from World_LevelOpen.
    /// </summary>
    internal void AfterLevelAcheived(bool achieved, int stars)
    {
        _BTNPrefab.AfterLevelAcheived(achieved);
    }

    /// <summary>
    /// A missing world file writes the defaults.
    /// </summary>
    void SavingScript.LoadMethod()
    {
        bool saved = ES2.Exists(LevelStatManager.WorldFile(worldNum));
        _LevelStatM.LoadMethod();
        if (saved)
        {
            purchased = ES2.Load<bool>(LevelStatManager.WorldPath(worldNum, "Purchased"));
        }
        else
        {
            purchased = false;
            ((SavingScript)this).SaveMethod();
        }
    }

    void SavingScript.SaveMethod()
    {
        ES2.Save(purchased, LevelStatManager.WorldPath(worldNum, "Purchased"));
    }

    void SavingScript.ResetSave()
    {
        purchased = false;
        _LevelStatM.ResetSave();
    }
}

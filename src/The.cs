using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Global service locator: `The.One.xxx`. Screens that are unloaded (main menu, battle confirm,
/// deck editor, the battle once the main menu shows again) and the debrief are prefabs loaded on
/// first use; UnloadX destroys them.
/// (The debrief deletes the autosave when it wakes, so it must not wake before a resume reads it.)
/// </summary>
public class The : MonoBehaviour
{
	public static The One;

	public void Awake()
	{
		One = this;
	}

	/// <summary>
	/// The game starts where the player left it: the debrief of a won battle, a battle in
	/// progress, or else the title with its intro over the main theme.
	/// </summary>
	public void Start()
	{
		soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
		if (ES2.Exists(PersistenceMgr.victorySaveFile))
		{
			UnloadTitle();
			battleTransitionMgr.StartCoroutine(battleTransitionMgr.TransitionIntoSavedVictory());
		}
		else if (ES2.Exists(PersistenceMgr.autoSaveFile))
		{
			UnloadTitle();
			battleTransitionMgr.StartCoroutine(battleTransitionMgr.TransitionIntoSavedBattle());
		}
		else
		{
			title.InitLayout();
			title.StartCoroutine(title.PlayAnim());
		}
	}

	public MainCamera mainCamera;
	public GameMgr gameMgr;
	public SoundMgr soundMgr;
	public PersistenceMgr persistenceMgr;
	public CsvMgr csvMgr;
	public MedalMgr medalMgr;
	public DeckMgr deckMgr;
	public XPMgr xpMgr;
	public SpeechManager speechMgr;
	public Starfield starfield;
	public VersusScreen vs;
	public Store store;
	public FunctionMode functionMode;
	public Title title;

	public GameLogMgr gameLogMgr;
	public CombatCardExpanded expandedCard;
	public OptionsMenu optionsMenu;
	public Credits ending;
	public TapToContinue tapToContinue;
	public BattleTransitionManager battleTransitionMgr;
	public PrivacyInfoMgr privacyInfoMgr;
	public Pooler combatCardPool;
	public Pooler combatCardYellowPool;
	public Pooler bombEffectPool;
	public Pooler cardListItemPool;
	public Pooler cardListItemMiniPool;
	public Pooler cardAbilityPool;
	public Pooler troopPool;

	private BattleMgr _battleMgr;
	private MainMenu _mainMenu;
	private BattleConfirm _battleConfirm;
	private DeckEditor _deckEditor;
	private Debrief _debrief;

	public BattleMgr battleMgr { get { return Load(ref _battleMgr, "Battle"); } }
	public bool battleMgrExists { get { return _battleMgr != null; } }
	public MainMenu mainMenu { get { return Load(ref _mainMenu, "MainMenu"); } }
	public BattleConfirm battleConfirm { get { return Load(ref _battleConfirm, "BattleConfirm"); } }
	public DeckEditor deckEditor { get { return Load(ref _deckEditor, "DeckEditor"); } }
	public Debrief debrief
	{
		get
		{
			if (_debrief == null)
			{
				Load(ref _debrief, "Debrief").InitLayout();
			}
			return _debrief;
		}
	}

	/// <summary>
	/// Loads the screen's prefab into the scene the first time it is asked for.
	/// </summary>
	private T Load<T>(ref T loaded, string prefabName) where T : Component
	{
		if (loaded == null)
		{
			GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/" + prefabName));
			go.name = prefabName;
			loaded = go.GetComponent<T>();
		}
		return loaded;
	}

	private void Unload<T>(ref T loaded) where T : Component
	{
		if (loaded != null)
		{
			Destroy(loaded.gameObject);
			loaded = null;
		}
	}

	public void UnloadTitle()
	{
		Unload(ref title);
	}
	public void UnloadMainMenu()
	{
		Unload(ref _mainMenu);
	}
	public void UnloadDeckEditor()
	{
		Unload(ref _deckEditor);
	}
	public void UnloadBattleConfirm()
	{
		Unload(ref _battleConfirm);
	}
	public void UnloadBattle()
	{
		Unload(ref _battleMgr);
	}
}

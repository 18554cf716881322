// The battle: the "Prefabs/Battle" prefab (BattleMgr, the dashboard, both commanders and hands,
// the turn, score, pile, deployment, bonus, rating, tutorial and AI managers), the card prefabs,
// and the scene-wide game and speech managers, the expanded card and the tap-to-continue prompt.
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// Builds the scene-wide objects first: the game and speech managers, the three card prefabs,
	/// the expanded card and the tap prompt. It then builds the Battle prefab and registers it. The
	/// order inside the battle part matters, because the dashboard builders read managers that must
	/// already be assigned.
	/// </summary>
	static partial void BuildBattlePrefab()
	{
		the.gameMgr = Add<GameMgr>("GameMgr");
		the.speechMgr = BuildSpeech();
		BuildCardShellPrefab();
		BuildCardShellYellowPrefab();
		BuildCardAbilityPrefab();
		the.expandedCard = BuildExpandedCard();
		the.tapToContinue = BuildTapToContinue();

		// PrefabRoot has already called Away on the root, so every child added below starts off
		// screen with it.
		GameObject root = PrefabRoot("Battle");
		BattleMgr battleMgr = root.AddComponent<BattleMgr>();
		// Child names become segments of the scene paths the tests tap, such as
		// Battle/DeploymentMgr/laneAButton and
		// Battle/Dashboard/DashboardRight/fightButton/uiButton. Renaming a child breaks those
		// paths.
		battleMgr.turnMgr = Child<TurnManager>(root, "TurnMgr");
		battleMgr.scoreMgr = Child<ScoreManager>(root, "ScoreMgr");
		battleMgr.cardPileMgr = BuildCardPiles(root);
		battleMgr.deploymentMgr = BuildDeployment(root);
		battleMgr.calculordRatingMgr = Child<CalculordRatingMgr>(root, "CalculordRatingMgr");
		battleMgr.bonusMgr = Child<BonusMgr>(root, "BonusMgr");
		battleMgr.tutorialMgr = Child<TutorialMgr>(root, "TutorialMgr");
		BuildTutorial(battleMgr);
		battleMgr.AI = Child<PlayerAI>(root, "AI");
		battleMgr.tactics = Child<Tactics>(root, "Tactics");
		// Must follow the assignments above. BuildDashboard reads battleMgr.scoreMgr,
		// BuildDashboardBottom reads battleMgr.bonusMgr and BuildDashboardTop reads battleMgr.AI,
		// and any of them left null fails there.
		BuildDashboard(battleMgr);

		BuildBattlefield(battleMgr);
		BuildCalculator(battleMgr);
		// Reads dashboardRight, which BuildDashboard sets, and the battlefield's lanes, so this
		// line comes after both builders.
		battleMgr.dashboardRight.dashboardBottom.lanes = battleMgr.battlefield.battleLanes;
		Resources.Register("Prefabs/Battle", root);
	}

	/// <summary>
	/// The manager is added at scene level; only its speech bubble child is sent away, and the
	/// bubble's text is a child of that bubble.
	/// </summary>
	static SpeechManager BuildSpeech()
	{
		SpeechManager speech = Add<SpeechManager>("SpeechMgr");
		// Child is asked for a plain GameObject here, so its result is turned back into the game
		// object it sits on.
		speech.speechBubbleGO = Child(speech.gameObject, "speechBubble", typeof(GameObject)).gameObject;
		speech.speechText = Child<SpriteText>(speech.speechBubbleGO, "text");
		Away(speech.speechBubbleGO);
		return speech;
	}

	/// <summary>
	/// The battle-wide piles: discards wait out of sight until the draw pile runs out.
	/// </summary>
	static CardPileMgr BuildCardPiles(GameObject root)
	{
		// Not filled: selectedCardGO stays empty until a card is played.
		CardPileMgr piles = Child<CardPileMgr>(root, "CardPileMgr");
		// Both discard holders are first made as named children of the pile manager; the two
		// MoveOffParent calls below then act on those objects.
		piles.discardPileBlueGO = Child(piles.gameObject, "discardPileBlueGO", typeof(GameObject)).gameObject;
		piles.discardPileYellowGO = Child(piles.gameObject, "discardPileYellowGO", typeof(GameObject)).gameObject;
		Util.MoveOffParent(piles.discardPileBlueGO);
		Util.MoveOffParent(piles.discardPileYellowGO);
		return piles;
	}

	/// <summary>
	/// Sets up the lane chooser: four buttons wired by handler name, then hidden until a card is
	/// chosen.
	/// </summary>
	static DeploymentMgr BuildDeployment(GameObject root)
	{
		DeploymentMgr deployment = Fill(Child<DeploymentMgr>(root, "DeploymentMgr"));
		// z -60 sits among the other overlays' depths set in this class: versus -50, expanded card
		// -70 and tap prompt -80.
		deployment.transform.localPosition = new Vector3(0f, 0f, -60f);
		// Wire returns the button, which lets the label be set in the same statement. The handler
		// is named by a string, which the compiler does not check against DeploymentMgr's methods.
		Wire(deployment.laneAButton, deployment, "LaneATapped").Text = "LANE A";
		Wire(deployment.laneBButton, deployment, "LaneBTapped").Text = "LANE B";
		Wire(deployment.laneCButton, deployment, "LaneCTapped").Text = "LANE C";
		Wire(deployment.cancelButton, deployment, "CancelTapped").Text = "CANCEL";
		// The lanes start hidden. PaidCardPlaysIntoTheTappedLane expects laneAButton off screen
		// until a paid card is tapped, and hidden again once the card is played.
		deployment.HideLaneButtons();
		return deployment;
	}

	/// <summary>
	/// The dashboard: the right column (option, fight, clear and operator buttons, score), the
	/// bottom panel (blue hand, calculator grid, lanes) and the top panel (portraits, yellow hand).
	/// </summary>
	static void BuildDashboard(BattleMgr battleMgr)
	{
		Dashboard dashboard = Child<Dashboard>(battleMgr.gameObject, "Dashboard");
		battleMgr.dashboard = dashboard;

		DashboardRight right = Child<DashboardRight>(dashboard.gameObject, "DashboardRight");
		// Each panel gets its own PackedSprite here rather than from Fill; DashboardBottom does
		// the same.
		right.packedSprite = right.gameObject.AddComponent<PackedSprite>();
		right.optionButton = DashboardButton(right, "optionButton", "OPTIONS");
		right.fightButton = DashboardButton(right, "fightButton", "FIGHT");
		right.clearButton = DashboardButton(right, "clearButton", "CLEAR");
		right.addButton = DashboardButton(right, "addButton", "+");
		right.subtractButton = DashboardButton(right, "subtractButton", "-");
		right.multiplyButton = DashboardButton(right, "multiplyButton", "x");
		// Both panels are children of the Dashboard, not of DashboardRight, yet they are reached
		// through right's fields. BuildDashboardBottom and BuildDashboardTop take them from there.
		right.dashboardBottom = Child<DashboardBottom>(dashboard.gameObject, "DashboardBottom");
		right.dashboardTop = Child<DashboardTop>(dashboard.gameObject, "DashboardTop");
		// Runs after the buttons and panels are set. scoreBox and scoreBoxMini are read below but
		// never assigned in this method.
		Fill(right);
		battleMgr.dashboardRight = right;
		// For option, fight and clear the dashboard keeps only the inner uiButton, while for the
		// three operators it keeps the whole DashboardButton.
		dashboard.optionButton = right.optionButton.uiButton;
		dashboard.fightButton = right.fightButton.uiButton;
		dashboard.clearButton = right.clearButton.uiButton;
		dashboard.addButton = right.addButton;
		dashboard.subtractButton = right.subtractButton;
		dashboard.multiplyButton = right.multiplyButton;

		ScoreManager score = battleMgr.scoreMgr;
		// Both score boxes hold a child named "score": the full one and the mini one, which the
		// ScoreManager writes separately.
		score.scoreSpriteText = Child<SpriteText>(right.scoreBox.gameObject, "score");
		score.scoreSpriteTextMini = Child<SpriteText>(right.scoreBoxMini.gameObject, "score");
		score.overkillSprite = Child<PackedSprite>(right.scoreBox.gameObject, "overkill");
		score.perfectionistSprite = Child<PackedSprite>(right.scoreBox.gameObject, "perfectionist");

		BuildDashboardBottom(battleMgr, right);
		BuildDashboardTop(battleMgr, right);
	}

	static DashboardButton DashboardButton(DashboardRight right, string name, string label)
	{
		DashboardButton button = Fill(Child<DashboardButton>(right.gameObject, name));
		button.dashboardRight = right;
		// The normal and the selected button both get 98 by 41, so a button keeps its size when it
		// switches state.
		button.uiButton.width = 98f;
		button.uiButton.height = 41f;
		button.uiButtonSelected.width = 98f;
		button.uiButtonSelected.height = 41f;
		// labelGO is not assigned in this method, so it has to exist once Fill has run on the
		// button.
		button.labelGO.AddComponent<SpriteText>().Text = label;
		return button;
	}

	static void BuildDashboardBottom(BattleMgr battleMgr, DashboardRight right)
	{
		DashboardBottom bottom = right.dashboardBottom;
		bottom.packedSprite = bottom.gameObject.AddComponent<PackedSprite>();
		bottom.cardHandBlue = Child<CardHandBlue>(bottom.gameObject, "CardHandBlue");
		bottom.cardHandNumbers = Child<CardHandNumbers>(bottom.gameObject, "CardHandNumbers");
		Fill(bottom);

		CardHandBlue handBlue = bottom.cardHandBlue;
		// The blue hand sits at (1, 1, -1) in the bottom panel. Its CardHand child adds (20, 20,
		// -10) on top of that.
		handBlue.transform.localPosition = new Vector3(1f, 1f, -1f);
		// Buttons names these projector0 to projector5, six slots under the blue hand.
		handBlue.projectors = Buttons<BTButton>(handBlue.gameObject, "projector", 6);
		Fill(handBlue);
		handBlue.starNerdBonusButton.Text = "STAR NERD!";
		handBlue.starNerdBonusButton.gameObject.SetActive(false);
		// The bonus manager holds the same button object as the hand, so both see the same active
		// state, off from the start.
		battleMgr.bonusMgr.starNerdBonusButton = handBlue.starNerdBonusButton;
		CardHand hand = Child<CardHand>(handBlue.gameObject, "CardHand");
		hand.team = Team.BlueTeam;
		hand.transform.localPosition = new Vector3(20f, 20f, -10f);
		battleMgr.cardHand = hand;

		CardHandNumbers numbers = bottom.cardHandNumbers;
		numbers.dashboardRight = right;
		// The numbers grid borrows the blue hand's borderButton; Fill(handBlue) has already run,
		// so that field is read after Fill.
		numbers.cardHandBlueButton = handBlue.borderButton;
		// Nine projector slots, projector0 to projector8.
		numbers.projectors = Buttons<BTButton>(numbers.gameObject, "projector", 9);
		// Starts as an empty list, not null, so lookups such as the test's numerals.First(...)
		// never meet a null list.
		numbers.numerals = new System.Collections.Generic.List<Numeral>();
		Fill(numbers);
		numbers.calculordBonusButton.gameObject.SetActive(false);
		numbers.doubleCalculordBonusButton.gameObject.SetActive(false);
	}

	static void BuildDashboardTop(BattleMgr battleMgr, DashboardRight right)
	{
		DashboardTop top = right.dashboardTop;
		top.dashboardRight = right;
		Fill(top);
		// The frames come from Fill(top). Blue sits 40 right of its frame's corner and yellow 40
		// left. Yellow's portrait stays NotSet; after StartBattle with Fancybot the tests see
		// "FANCYBOT idle".
		battleMgr.CommanderBlue = Commander(top.avatarFrameBlueGO, "CommanderBlue", Team.BlueTeam, EnemyCommander.Hate, 40f);
		battleMgr.CommanderYellow = Commander(top.avatarFrameYellowGO, "CommanderYellow", Team.YellowTeam, EnemyCommander.NotSet, -40f);

		// The yellow hand hangs under the yellow portrait frame, 100 below it. The AI field gets
		// that hand's game object.
		CardHandYellow handYellow = Child<CardHandYellow>(top.avatarFrameYellowGO, "CardHandYellow");
		handYellow.team = Team.YellowTeam;
		handYellow.transform.localPosition = new Vector3(-20f, -100f, -10f);
		battleMgr.cardHandYellow = handYellow;
		battleMgr.AI.cardHandGO = handYellow.gameObject;
	}

	/// <summary>
	/// A commander's portrait in its frame, x from the frame's corner to the portrait's centre.
	/// </summary>
	static Commander Commander(GameObject frame, string name, Team team, EnemyCommander avatarCommander, float x)
	{
		Commander commander = Child<Commander>(frame, name);
		commander.team = team;
		// x comes from the caller (40 or -40); y -40 and z -5 are the same for both commanders.
		commander.transform.localPosition = new Vector3(x, -40f, -5f);
		// The avatar is created and filled before Fill(commander), so that call finds it already
		// in place.
		commander.avatar = Fill(Child<CommanderAvatar>(commander.gameObject, "avatar"));
		commander.avatar.commander = avatarCommander;
		Fill(commander);
		// hpText is not set in this method and is placed only after Fill(commander): 44 below the
		// portrait centre and one step in front.
		commander.hpText.transform.localPosition = new Vector3(0f, -44f, -1f);
		return commander;
	}

	/// <summary>
	/// Makes count children named name plus index, starting from 0. For "projector" and 6 that
	/// gives projector0 to projector5; a count of 0 returns an empty list.
	/// </summary>
	static System.Collections.Generic.List<T> Buttons<T>(GameObject parent, string name, int count) where T : Component
	{
		System.Collections.Generic.List<T> buttons = new System.Collections.Generic.List<T>();
		for (int i = 0; i < count; i++)
		{
			buttons.Add(Child<T>(parent, name + i));
		}
		return buttons;
	}

	/// <summary>
	/// The blue card: a button the size of the card with a child named "Button", the face sprite,
	/// a skull for trap cards, and the labels, each at its own sprite layer.
	/// </summary>
	static void BuildCardShellPrefab()
	{
		GameObject root = PrefabRoot("CardShell");
		// The root gets its own FixedSpriteLayer. Each label gets another one with subLayer 2 from
		// Label.
		root.AddComponent<FixedSpriteLayer>();
		CombatCard card = root.AddComponent<CombatCard>();
		// The "Button" child is assigned before Fill(card) runs.
		card.button = Child<UIButton>(root, "Button");
		Fill(card);
		// Skull and surplus start inactive; surplusLabel is still positioned below, so its place
		// is ready when it is shown.
		card.skullSprite.gameObject.SetActive(false);
		card.surplusLabel.gameObject.SetActive(false);
		// Name at top centre (0, 14), cost top left (-14, 14), description just below centre (0,
		// -4), AP bottom left (-12, -12), HP bottom right (12, -12), surplus at the centre.
		Label(card.cardNameLabel, 0f, 14f);
		Label(card.costLabel, -14f, 14f);
		Label(card.tacticDescriptionLabel, 0f, -4f);
		Label(card.apValueLabel, -12f, -12f);
		Label(card.hpValueLabel, 12f, -12f);
		Label(card.surplusLabel, 0f, 0f);
		Resources.Register("Prefabs/CardShell", root);
	}

	static void Label(SpriteText label, float x, float y)
	{
		// Every label is on sub-layer 2 and at z -1, one step in front of the card's own plane.
		label.gameObject.AddComponent<FixedSpriteLayer>().subLayer = 2;
		label.transform.localPosition = new Vector3(x, y, -1f);
	}

	/// <summary>
	/// The yellow card is only ever seen from the back.
	/// </summary>
	static void BuildCardShellYellowPrefab()
	{
		GameObject root = PrefabRoot("CardShellYellow");
		Fill(root.AddComponent<CombatCardYellow>());
		Resources.Register("Prefabs/CardShellYellow", root);
	}

	static void BuildCardAbilityPrefab()
	{
		GameObject root = PrefabRoot("CardAbility");
		CombatCardAbility ability = Fill(root.AddComponent<CombatCardAbility>());
		// The ability text alone is pinned to SpriteLayer.DialogBlack2.
		ability.abilityText.gameObject.AddComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
		Resources.Register("Prefabs/CardAbility", root);
	}

	static CombatCardExpanded BuildExpandedCard()
	{
		// Built directly in the scene, not registered as a prefab; the object is shared and
		// reached through the expanded-card field.
		CombatCardExpanded expanded = Fill(new GameObject("ExpandedCard").AddComponent<CombatCardExpanded>());
		Away(expanded.gameObject);
		// Away runs first, then only z is changed to -70, which keeps the x and y that Away chose.
		expanded.transform.position = new Vector3(expanded.transform.position.x, expanded.transform.position.y, -70f);
		// The overlay is pushed 10 back, behind the card content. Tests close the card by tapping
		// ExpandedCard/overlayButton.
		expanded.overlayButton.transform.localPosition = new Vector3(0f, 0f, 10f);
		// The three labels share x -100 and are spaced 40 apart: 60, 20 and -20.
		expanded.typeLabel.transform.localPosition = new Vector3(-100f, 60f, -1f);
		expanded.rarityLabel.transform.localPosition = new Vector3(-100f, 20f, -1f);
		expanded.ownerLabel.transform.localPosition = new Vector3(-100f, -20f, -1f);
		return expanded;
	}

	static TapToContinue BuildTapToContinue()
	{
		TapToContinue prompt = Fill(new GameObject("TapToContinue").AddComponent<TapToContinue>());
		// Unlike the expanded card, the position is set before Away, so Away acts on an object
		// already at (0, 0, -80).
		prompt.transform.position = new Vector3(0f, 0f, -80f);
		Away(prompt.gameObject);
		prompt.button.Text = "TAP TO CONTINUE";
		return prompt;
	}
}

/*
 * Draws a debug-build-only IMGUI menu that lets a tester place single troops on tapped zones or
 * load fixed battlefield layouts. Start hooks each zone's BTButton to ZoneInputDelegate. A tap
 * stores the zone and moves the menu to ZoneSelected, and OnGUI then steps through team choice and
 * a filtered card list before calling PlaceTroop. All menu transitions made here go through
 * SetStateDeferred, and each path back to Default calls MoveOffParent on the overlay that
 * CenterOnParent positioned when the menu opened. Each scenario method empties the board with
 * ClearBattlefield and then places a fixed set of troops.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class BattleDebug : MonoBehaviour {

	/// <summary>
	/// Menu steps. The zone path runs ZoneSelected, then SelectingTeamToPlace, then
	/// SelectingCardToPlace; the options path runs DebugOptionsButtonPressed, then
	/// BattlefieldScenariosPressed. Default, and any value without its own case in OnGUI, shows
	/// only the Debug Options button.
	/// </summary>
	public enum State {
        Default = 0,
        DebugOptionsButtonPressed,
        BattlefieldScenariosPressed,
        ZoneSelected,
        SelectingTeamToPlace,
        SelectingCardToPlace
    }

    // Memebers ------------------------------------------------------------------
    State _state;
    /// <summary>
    /// Read-only view of the current step; writes go through SetState or SetStateDeferred.
    /// </summary>
    public State state { get { return _state; } }
    /// <summary>
    /// Awake sizes this to the full screen; CenterOnParent is called when a menu opens and
    /// MoveOffParent when it closes.
    /// </summary>
    public UIButton overlayButton;
    /// <summary>
    /// Zone last tapped; null means no zone is chosen, and the three placement cases draw nothing
    /// while it is null.
    /// </summary>
    Zone _selectedZone;
    /// <summary>
    /// Team for the next placement: set by the team buttons and reset to Team.None on cancel or
    /// after placing.
    /// </summary>
    Team _selectedTeam;
    /// <summary>
    /// IMGUI keeps no state of its own, so the scroll position and filter text live in fields and
    /// are written back on every pass.
    /// </summary>
    Vector2 _cardListScrollPos = new Vector2();
    /// <summary>
    /// An empty filter lists every card, since any string contains the empty string.
    /// </summary>
    string _cardListFilter = string.Empty;

    // Functions -----------------------------------------------------------------
    public void SetState( State inState ) {
        // Takes effect at once, so unlike SetStateDeferred it can change what a later OnGUI pass
        // in the same frame draws.
        _state = inState;
    }

    public void SetStateDeferred( State inState ) {
        // OnGUI runs several times per frame, a layout pass followed by event and repaint passes,
        // and GUILayout needs the same controls in each; deferring the change keeps the switch on
        // one case for the whole frame.
        StartCoroutine( ChangeState( inState ) );
    }

    public IEnumerator ChangeState( State newState ) {
        // WaitForEndOfFrame resumes after the frame's cameras and GUI have rendered, so the new
        // state is first seen by the next frame's OnGUI.
        yield return new WaitForEndOfFrame();
        _state = newState;
    }

    public void Awake() {
        // Covers the whole screen in pixels and starts in the moved-off position that a closed
        // menu uses.
        overlayButton.width = Screen.width;
        overlayButton.height = Screen.height;
        overlayButton.MoveOffParent();
    }

    public void Start() {
        // Zone hooks are installed only in debug builds, matching OnGUI, so release builds get no
        // tap handling from this class.
        if ( Debug.isDebugBuild ) {
            for ( int lane = 1; lane <= 3; ++lane ) {
                // Casts each integer from BlueBase to YellowBase back to ZoneID, covering every
                // ZoneID value between them for each of the three lane values.
                for ( int zone = (int)ZoneID.BlueBase; zone <= (int)ZoneID.YellowBase; ++zone ) {
                    Zone z = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)lane][(ZoneID)zone];
                    BTButton btButton = z.GetComponent<BTButton>();
                    // Zones without a BTButton are skipped.
                    if ( btButton != null ) {
                        btButton.SetInputDelegate( ZoneInputDelegate );
                    }
                }
            }
        }
    }

    public void OnGUI() {

        if ( Debug.isDebugBuild ) {

            // The menu takes the middle half of the screen width and leaves 10 pixels at top and
            // bottom; on 1024x768 it spans x 256 to 768 and y 10 to 758.
            GUILayout.BeginArea(new Rect(Screen.width / 4f, 10, Screen.width/2f, Screen.height-20));

            switch ( _state ) {

                case State.ZoneSelected:
                    // Once the zone is filled each placement step shows only its Cancel, so the
                    // menu can still be left.
                    if ( _selectedZone != null ) {
                        // The && short-circuits, so the place button is not drawn at all for an
                        // occupied zone.
                        if ( !_selectedZone.IsOccupied && GUILayout.Button( "Place Troop in Lane " + _selectedZone.LaneID.ToString() + " Zone " + _selectedZone.ZoneID.ToString() ) ) {
                            SetStateDeferred( State.SelectingTeamToPlace );
                        }
                        // Cancel drops both selections and closes the overlay.
                        if ( GUILayout.Button( "Cancel" ) ) {
                            _selectedZone = null;
                            _selectedTeam = Team.None;
                            overlayButton.MoveOffParent();
                            SetStateDeferred( State.Default );
                        }
                    }
                    break;

                case State.SelectingTeamToPlace:
                    if ( _selectedZone != null ) {
                        GUILayout.Box("Choose Team");
                        if ( !_selectedZone.IsOccupied && GUILayout.Button( "Blue Team" ) ) {
                            // The stored team is what PlaceTroop receives in the card step.
                            _selectedTeam = Team.BlueTeam;
                            SetStateDeferred( State.SelectingCardToPlace );
                        }
                        if ( !_selectedZone.IsOccupied && GUILayout.Button( "Yellow Team" ) ) {
                            _selectedTeam = Team.YellowTeam;
                            SetStateDeferred( State.SelectingCardToPlace );
                        }
                        // Goes back one step and keeps the zone, so the team can be chosen again.
                        if ( GUILayout.Button( "Cancel" ) ) {
                            _selectedTeam = Team.None;
                            SetStateDeferred( State.ZoneSelected );
                        }
                    }
                    break;

                case State.SelectingCardToPlace:
                    if ( _selectedZone != null ) {
                        GUILayout.BeginHorizontal();
                            GUILayout.Label("Filter:", GUILayout.Width(Screen.width/8f));
                            _cardListFilter = GUILayout.TextField(_cardListFilter);
                        GUILayout.EndHorizontal();
                        // The vertical scrollbar is always shown; the horizontal one only when
                        // content overflows.
                        _cardListScrollPos = GUILayout.BeginScrollView( _cardListScrollPos, false, true );

                        foreach ( CsvCard card in The.One.csvMgr.cards ) {

                            // Cards with role "T" are never listed; for the rest both sides are
                            // lower-cased before Contains, so the filter "grunt" matches "SMC
                            // GRUNT".
                            if ( card.role != "T" && card.name.ToLower().Contains(_cardListFilter.ToLower())) {
                                if ( !_selectedZone.IsOccupied && GUILayout.Button( card.name ) ) {
                                    // Looks the card up again by name through GetCard and places
                                    // it for the chosen team at the stored zone's lane and zone.
                                    The.One.battleMgr.battlefield.PlaceTroop( _selectedTeam, The.One.csvMgr.GetCard( card.name ), _selectedZone.LaneID, _selectedZone.ZoneID );
                                    _selectedTeam = Team.None;
                                    _selectedZone = null;
                                    SetStateDeferred( State.Default );
                                    overlayButton.MoveOffParent();
                                }
                            }
                        }
                        GUILayout.EndScrollView();
                        // Goes back to team choice and clears the team, keeping the zone.
                        if ( GUILayout.Button( "Cancel" ) ) {
                            _selectedTeam = Team.None;
                            SetStateDeferred( State.SelectingTeamToPlace );
                        }
                    }
                    break;

                case State.DebugOptionsButtonPressed:
                    if ( GUILayout.Button( "Battlefield Scenarios" ) ) {
                        SetStateDeferred( State.BattlefieldScenariosPressed );
                    }
                    if ( GUILayout.Button( "Cancel" ) ) {
                        overlayButton.MoveOffParent();
                        SetStateDeferred( State.Default );
                    }
                    break;

                case State.BattlefieldScenariosPressed:

                    // Each scenario runs immediately inside this GUI pass; only the state change
                    // is deferred. Afterwards both selections are cleared and the overlay is
                    // closed, just as after a manual placement.
                    if ( GUILayout.Button( "Self-Destruct Base" ) ) {
                        ScenarioSelfDestructBase();
                        _selectedTeam = Team.None;
                        _selectedZone = null;
                        SetStateDeferred( State.Default );
                        overlayButton.MoveOffParent();
                    }

                    if ( GUILayout.Button( "Long Self-Destruct Chain" ) ) {
                        ScenarioLongSelfDestructChain();
                        _selectedTeam = Team.None;
                        _selectedZone = null;
                        SetStateDeferred( State.Default );
                        overlayButton.MoveOffParent();
                    }

                    if ( GUILayout.Button( "Gajilion Yellow Troops" ) ) {
                        ScenarioGajillionTroops();
                        _selectedTeam = Team.None;
                        _selectedZone = null;
                        SetStateDeferred( State.Default );
                        overlayButton.MoveOffParent();
                    }

                    if ( GUILayout.Button( "Counterstrike Versus Armor" ) ) {
                        ScenarioCounterStrikeVersusArmor();
                        _selectedTeam = Team.None;
                        _selectedZone = null;
                        SetStateDeferred( State.Default );
                        overlayButton.MoveOffParent();
                    }

                    // Back returns to the options list without moving the overlay, which stays
                    // where Debug Options put it.
                    if ( GUILayout.Button( "Back" ) ) {
                        SetStateDeferred( State.DebugOptionsButtonPressed );
                    }
                    break;

                default:
                    // Opening the menu positions the overlay at once; the switch to the options
                    // list waits for the end of the frame.
                    if ( GUILayout.Button( "Debug Options" ) ) {
                        overlayButton.CenterOnParent();
                        SetStateDeferred( State.DebugOptionsButtonPressed );
                    }
                    break;
            }

            GUILayout.EndArea();
        }
    }


    public void ZoneInputDelegate( ref POINTER_INFO ptr ) {

        switch( ptr.evt ) {
            case POINTER_INFO.INPUT_EVENT.TAP:
                
                // Start registers this delegate only on BTButtons taken from Zone objects, so the
                // target is expected to be one, and its Zone is read from the same GameObject.
                BTButton btButton = (BTButton)ptr.targetObj;
                Zone z = btButton.GetComponent<Zone>();
                // Tapping the selected zone again closes the menu; tapping any other zone, from
                // any step, jumps straight to ZoneSelected for that zone.
                if ( ( _selectedZone == z ) ) {
                    overlayButton.MoveOffParent();
                    _selectedZone = null;
                    SetStateDeferred( State.Default );
                }
                else {
                    overlayButton.CenterOnParent();
                    _selectedZone = z;
                    SetStateDeferred( State.ZoneSelected );
                }
                break;
        }
    }

    // DEBUG SCENARIOS ...

    public void ScenarioSelfDestructBase() {

        // Every scenario clears first so that its placements start from empty zones.
        ClearBattlefield();

        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.A, ZoneID.YellowTube );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.YellowTube );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.C, ZoneID.YellowTube );

        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SMC GRUNT" ), LaneID.A, ZoneID.Yellow8 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SMC GRUNT" ), LaneID.B, ZoneID.Yellow8 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SMC GRUNT" ), LaneID.C, ZoneID.Yellow8 );
    }

    public void ScenarioLongSelfDestructChain() {

        ClearBattlefield();

        // Nineteen placements along lane B only: yellow from YellowTube down through Yellow1, a
        // blue SMC GRUNT at Midway, then blue from Blue1 up to BlueTube.
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.YellowTube );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Yellow8 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Yellow7 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Yellow6 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Yellow5 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Yellow4 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Yellow3 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Yellow2 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Yellow1 );

        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SMC GRUNT" ), LaneID.B, ZoneID.Midway );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Blue1 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Blue2 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Blue3 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Blue4 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Blue5 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Blue6 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Blue7 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.Blue8 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard( "SECTION EIGHTER" ), LaneID.B, ZoneID.BlueTube );
    }

    public void ScenarioGajillionTroops() {

        ClearBattlefield();
                
        // Integer zone values 5 through 18 in each of three lanes give 3 × 14 = 42 yellow SMC
        // GRUNT placements.
        for ( int lane = 1; lane <= 3; ++lane ) {
            for ( int zone = 5; zone <= 18; ++zone ) {
                The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard( "SMC GRUNT" ), (LaneID)lane, (ZoneID)zone );
            }
        }
    }

    public void ScenarioCounterStrikeVersusArmor() {
        ClearBattlefield();

        // Each lane gets one yellow troop at Yellow1 facing one blue troop at Blue1.
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("LASER ASSASSIN"), LaneID.A, ZoneID.Yellow1 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("FUNGAL TARBEAST"), LaneID.B, ZoneID.Yellow1 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("NEUTRON SNIPER"), LaneID.C, ZoneID.Yellow1 );

        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("COSMIUM PILLBUG"), LaneID.A, ZoneID.Blue1 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("DEFENSOR MK3"), LaneID.B, ZoneID.Blue1 );
        The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("COSMIUM PILLBUG"), LaneID.C, ZoneID.Blue1 );
    }

    // -------------------------------------------------------------------------------

    public void ClearBattlefield() {
        // Walks zone values from BlueTube to YellowTube in each of the three lanes and recycles
        // any occupant found; empty zones are skipped.
        for ( int lane = 1; lane <= 3; ++lane ) {
            for ( int zone = (int)ZoneID.BlueTube; zone <= (int)ZoneID.YellowTube; ++zone ) {
                TroopSprite sprite = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)lane][(ZoneID)zone].Occupant;
                if ( sprite != null ) {
                    sprite.Recycle();
                }
            }
        }
    }
}

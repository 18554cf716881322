// The scene built in code: what the Unity scene and its prefabs would hold (every object, its
// components and wired fields). Parts of the game add their objects in the other Scene*.cs files.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
	public static The the;

	public static void Build()
	{
		EngineLoop.BeginScene();
		GameObject cameraGO = new GameObject("Camera");
		cameraGO.transform.position = new Vector3(0f, 0f, -100f);
		Camera camera = cameraGO.AddComponent<Camera>();
		camera.orthographicSize = 320f;
		cameraGO.AddComponent<DisplayManager>().mainCamera = camera;
		the = new GameObject("The").AddComponent<The>();
		the.mainCamera = cameraGO.AddComponent<MainCamera>();
		the.mainCamera.cameraToMeasure = camera;
		the.gameLogMgr = Add<GameLogMgr>("GameLog");
		BuildData();
		BuildScreens();
		BuildOptions();
		BuildDebrief();
		BuildDeckEditorPrefab();
		BuildBattlePrefab();
		BuildDev();
		EngineLoop.EndScene();
	}

	// Each area builds its objects in its own file. Screens that the code unloads (main menu,
	// battle confirm, deck editor) and the battle are prefabs registered with Resources and
	// loaded by The on first use; the rest stay in the scene.

	/// <summary>SceneData.cs: the data and player record managers.</summary>
	static partial void BuildData();
	/// <summary>SceneScreens.cs: title, main menu and battle confirm prefabs, versus doors,
	/// starfield, sound, the pools.</summary>
	static partial void BuildScreens();
	/// <summary>SceneOptions.cs: options menu, credits, privacy panel.</summary>
	static partial void BuildOptions();
	/// <summary>SceneDebrief.cs: the debrief and the store.</summary>
	static partial void BuildDebrief();
	/// <summary>SceneDeckEditor.cs: the "Prefabs/DeckEditor" prefab and the list item prefabs
	/// ("Prefabs/CardListItem", "Prefabs/CardListItemMini").</summary>
	static partial void BuildDeckEditorPrefab();
	/// <summary>SceneBattle.cs: the "Prefabs/Battle" prefab (BattleMgr and its parts, calling
	/// BuildBattlefield and BuildCalculator once BattleMgr's fields are wired), the card prefabs
	/// ("Prefabs/CardShell", "Prefabs/CardShellYellow", "Prefabs/CardAbility") and the expanded card.</summary>
	static partial void BuildBattlePrefab();
	/// <summary>SceneBattlefield.cs: lanes, zones, lane sploder, the Tactics fields, and the
	/// "Prefabs/Troop" and "Prefabs/BombEffect" prefabs.</summary>
	static partial void BuildBattlefield(BattleMgr battleMgr);
	/// <summary>SceneCalculator.cs: the calculator's numerals and operator buttons in the dashboard.</summary>
	static partial void BuildCalculator(BattleMgr battleMgr);
	/// <summary>SceneDev.cs: the dev build tools (battle debug overlay, battlefield tests).</summary>
	static partial void BuildDev();

	/// <summary>
	/// A child object of The carrying one manager.
	/// </summary>
	public static T Add<T>(string name) where T : Component
	{
		return Child<T>(the.gameObject, name);
	}

	/// <summary>
	/// A new child object of the parent, at the parent's position, carrying one component.
	/// </summary>
	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		return (T)Child(parent, name, typeof(T));
	}

	public static Component Child(GameObject parent, string name, Type type)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return type == typeof(GameObject) ? go.transform : AddComponent(go, type);
	}

	static Component AddComponent(GameObject go, Type type)
	{
		MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type);
		return (Component)add.Invoke(go, null);
	}

	/// <summary>
	/// What the inspector holds for a component: every public GameObject or engine/control
	/// component field still empty (BTButton too) gets a child object named after the field, carrying that
	/// component. Fields of the game's own component types are wired by the caller.
	/// </summary>
	public static T Fill<T>(T component) where T : Component
	{
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.GetValue(component) != null && !(field.GetValue(component) is UnityEngine.Object o && o == null))
			{
				continue;
			}
			Type type = field.FieldType;
			if (type == typeof(GameObject))
			{
				field.SetValue(component, Child(component.gameObject, field.Name, type).gameObject);
			}
			else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
				&& (type.Assembly != typeof(Scene).Assembly || typeof(UIButton).IsAssignableFrom(type)))
			{
				field.SetValue(component, Child(component.gameObject, field.Name, type));
			}
		}
		return component;
	}

	/// <summary>
	/// Puts an object far outside the screen, as Util.MoveOffScreen does at run time.
	/// </summary>
	public static void Away(GameObject go)
	{
		go.transform.position = new Vector3(Util.offDistance, Util.offDistance, go.transform.position.z);
	}

	/// <summary>
	/// A button's method, as the inspector sets scriptWithMethodToInvoke and methodToInvoke.
	/// </summary>
	public static UIButton Wire(UIButton button, MonoBehaviour script, string method)
	{
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}
}

// The scenes as the Unity player held them: each builder makes a scene's root objects, with the
// fields the scene had set, before the engine wakes them.
using UnityEngine;

public static class Scenes
{
	public const string Splash = "scene_splash";
	public const string Update = "scene_update";

	public static void Register()
	{
		Engine.RegisterScene(Splash, BuildSplash);
		Engine.RegisterScene(Update, BuildUpdate);
	}

	/// <summary>The splash: the logo sprite fades in and out once per sprite name; a tap anywhere skips it.</summary>
	private static void BuildSplash()
	{
		GameObject root = new GameObject("SplashLoadScene");
		SplashLoadScene splash = root.AddComponent<SplashLoadScene>();

		GameObject touch = Child(root, "Touch");
		touch.AddComponent<UIButton>().onClick.Add(new EventDelegate(splash.OnSplashClick));

		GameObject logo = Child(root, "Logo");
		UISprite sprite = logo.AddComponent<UISprite>();
		TweenAlpha tween = logo.AddComponent<TweenAlpha>();
		tween.from = 0f;
		tween.to = 1f;
		tween.duration = 1f;
		tween.enabled = false;
		EventDelegate complete = new EventDelegate(splash, "TweenAlphaComplete");
		complete.parameters[0].obj = sprite;
		tween.onFinished.Add(complete);

		splash.splashSp = sprite;
		splash.splashSpriteNames = new string[] { "splash_company", "splash_game" };
		splash.nextSceneName = Update;
	}

	/// <summary>The resource-update scene: its content comes with the update issue.</summary>
	private static void BuildUpdate()
	{
		new GameObject("GameResourceUpdateScene");
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}

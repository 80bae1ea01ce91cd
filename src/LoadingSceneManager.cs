/*
 * Runs the loading screen between scenes. Awake registers the singleton, sets the tip title,
 * requests the NPC prefab and stops audio. Start fills in a tip and a random NPC, then either
 * starts loading or waits for the banner. Loading resets several managers and loads the target
 * scene additively, while Update mirrors its progress capped at 0.8. LoadingRootDestroy finishes
 * by filling the bar and playing the NPC tween. In lobby mode it also waits for the lobby panel
 * and any tutorial, then resumes audio and destroys the root.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using SimpleJSON;
using Magi;
using Kakera;
using System.Collections.Generic;

public class LoadingSceneManager : MonoBehaviour {
	const float spriteSizeFactor = 1.19f; // 770 / 648 = 1.19
	
	public GameObject rootObj = null;
	
	public UISprite backGroupSp = null;
	
	public GameObject tipGroup = null;
	public UILabel tipTitleLb = null;
	public UILabel tipTextLb = null;
	
	public UISlider loadingProgress = null;
	/// <summary>
	/// Seconds of real time waited before and after the NPC tween in LoadingRootDestroy.
	/// </summary>
	public float loadingWaitTime = 1.5f;
	
	private TweenSprite npcTween = null;
	private UISprite npcSp = null;
	
	private AsyncOperation loadAsync = null;
	
	private static LoadingSceneManager instance_ = null;
	public static LoadingSceneManager Instance {
		get {
			return instance_;
		}
	}
	
	void Awake(  ) {
		instance_ = this;

		if( null != tipTitleLb ) {
			tipTitleLb.text = MagiStringUtil.GetString( 10002001 );
		}

		if( null == npcTween ) {
			LoadAssetbundle.LoadPrefabComplateCB npcFrameCompleteCB = LoadNpcFrameComplateCB;
			PrefabManager.Instance.LoadPrefab( string.Empty, 
				"ui/ui_common/ui_common_etc/Npc_Object".ToLower( ), System.Guid.Empty, npcFrameCompleteCB );
		}

		if( null != AudioClipManager.Instance ) {
			AudioClipManager.Instance.StopClip( );
		}
	}
	
	// Use this for initialization
	void Start(  ) {
		SetPanel( );

		// The first entry shows only the full banner, and loading waits for the banner's close to
		// call LoadingStart; in demo mode, and on every later entry, loading starts at once.
		if( !ClientDataManager.Instance.First_LoginEnter ) {
			if( OptionManager.Instance.demoVersion ) {
				LoadingStart( );
			} else {
				FenvirioSDKManager.Instance.ShowFullBanner( );
			}
		} else {
			LoadingStart( );
		}
	}
	
	void Update(  ) {
		// Capped at 0.8 so the bar only fills completely in LoadingRootDestroy.
		if( null != loadAsync && !loadAsync.isDone ) {
			loadingProgress.value = Mathf.Clamp( loadAsync.progress, 0.0f, 0.8f );
		}
	}

	public void LoadingStart(  ) {
		this.StartCoroutine( "StartLoadScene" );
	}
	
	IEnumerator StartLoadScene(  ) {
		// Set before loading, so every later loading screen skips the banner in Start.
		ClientDataManager.Instance.First_LoginEnter = true;
		
		MagiUtil.GarbageCollect( );
		
		ResetManager( );
		
		// Additive, so this screen stays until ReleaseObject destroys rootObj.
		loadAsync = Application.LoadLevelAdditiveAsync( ClientDataManager.Instance.SceneName );
		
		yield return loadAsync;
	}
	
	public IEnumerator LoadingRootDestroy(  ) {
		loadingProgress.value = 1.0f;
		// Uses realtimeSinceStartup, so these waits ignore Time.timeScale.
		float timer = loadingWaitTime + Time.realtimeSinceStartup;
		
		while( timer > Time.realtimeSinceStartup ) {
			yield return null;
		}
		
		tipGroup.SetActive( false );
		loadingProgress.gameObject.SetActive( false );
		npcTween.TweenOn( );
		timer = npcTween.GetTweenCompleteTime + Time.realtimeSinceStartup;

		while( timer > Time.realtimeSinceStartup ) {
			yield return null;
		}

		// In lobby mode with a tutorial in progress, waits until the tutorial panel exists before
		// the screen is removed.
		if( ClientDataManager.Instance.SelectSceneMode.Equals( ClientDataManager.SceneMode.Lobby ) ) {
			LobbySceneScriptManager.Instance.OpenPrevPanel( );

			if( TutorialManager.Instance.CheckTutorialProgress ) {
				while( null == TutorialManager.Instance.CurrentOpenTutorialPanel ) {
					yield return null;
				}
			}
		}

		timer = loadingWaitTime + Time.realtimeSinceStartup;

		while( timer > Time.realtimeSinceStartup ) {
			yield return null;
		}

		if( null != AudioClipManager.Instance ) {
			AudioClipManager.Instance.PlayClip( );
		}
		
		ReleaseObject( );
	}
	
	/// <summary>
	/// The null checks let any of these managers be absent.
	/// </summary>
	private void ResetManager(  ) {
		if( null != PrefabManager.Instance ) {
			PrefabManager.Instance.Reset( );
		}
		
		if( null != AudioClipManager.Instance ) {
			AudioClipManager.Instance.Reset( );
		}
		
		if( null != SoundTableManager.Instance ) {
			SoundTableManager.Instance.Reset( );
		}
		
		if( null != PartsTableManager.Instance ) {
			PartsTableManager.Instance.Reset( );
		}
		
		if( null != WeaponTrailTableManager.Instance ) {
			WeaponTrailTableManager.Instance.Reset( );
		}
	}
	
	private void SetPanel(  ) {
		LoadingTableManager.STable table;
		
		if( LoadingTableManager.Instance.FindTable( out table ) ) {
			tipTextLb.text = MagiStringUtil.GetString( table.tipStringID );
		}
		
		SetRandomNpc( );
	}

	private void SetRandomNpc(  ) {
		// If the NPC prefab callback has not run by the time Start calls this, no sprite is
		// picked.
		if( null == npcSp ) {
			return;
		}
		
		List<string> validSp = new List<string>( );
		for( int i = 0; i < npcSp.atlas.spriteList.Count; ++i ) {
			if( npcSp.atlas.spriteList[ i ].name.Contains( "_H" ) ) {
				validSp.Add( npcSp.atlas.spriteList[ i ].name );
			}
		}
		
		if( validSp.Count.Equals( 0 ) ) {
			return;
		}

		// Integer Random.Range excludes its upper bound, so each candidate index is reachable.
		// Scaling after MakePixelPerfect turns, for example, a 200-pixel width into 238.
		npcSp.spriteName = validSp[ Random.Range( 0, validSp.Count ) ];
		npcSp.MakePixelPerfect( );
		npcSp.width = Mathf.RoundToInt( npcSp.width * spriteSizeFactor );
		npcSp.height = Mathf.RoundToInt( npcSp.height * spriteSizeFactor );
	}
	
	private void ReleaseObject(  ) {
		if( null != rootObj ) {
			rootObj.SetActive( false );
		}
		
		Destroy( rootObj );
	}
	
	/// <summary>
	/// Clears the atlas and widget references and the singleton, then requests a garbage
	/// collection.
	/// </summary>
	void OnDestroy(  ) {
		rootObj = null;

		if( null != backGroupSp ) {
			backGroupSp.atlas = null;
		} 
		backGroupSp = null;
		
		npcTween = null;
		
		if( null != npcSp ) {
			npcSp.atlas = null;
		}
		npcSp = null;
		
		tipGroup = null;
		tipTitleLb = null;
		tipTextLb = null;
		
		if( null != loadingProgress ) {
			loadingProgress.foregroundWidget = null;
			loadingProgress.backgroundWidget = null;
			loadingProgress = null;
		}

		instance_ = null;
		
		MagiUtil.GarbageCollect( );
	}

	/// <summary>
	/// Adds the NPC as a child of this object and caches its tween and sprite for SetRandomNpc and
	/// LoadingRootDestroy.
	/// </summary>
	void LoadNpcFrameComplateCB( string tableName, GameObject go, System.Guid uid, string name, params object[ ] param ) {
		GameObject npcObj = NGUITools.AddChild( gameObject, go, true, true );
		npcTween = npcObj.GetComponent<TweenSprite>( );
		npcSp = npcTween.GetComponent<UISprite>( );
	}
}

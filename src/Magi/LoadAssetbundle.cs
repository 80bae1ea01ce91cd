using UnityEngine;
using System.IO;
using System;

namespace Magi
{
	// Explicit Assetbundle loading class.
	public class LoadAssetbundle
	{
		/// <summary>
		/// Callback contract shared by the loaders below: name is the caller's value as passed, and
		/// the asset argument is null when loading failed.
		/// </summary>
		public delegate void LoadTextAssetComplateCB( string name, MemoryStream stream );
		public delegate void LoadPrefabComplateCB( string tableName, GameObject o, Guid uid, string name, params object[] param );

		/// <summary>
		/// Carries the audio manager's own callback along so the clip can be routed back to it.
		/// </summary>
		public delegate void LoadAudioClipCB( string name, AudioClip audioClip, AudioClipManager.LoadComplateCB loadComplateCB, params object[] param );
		public delegate void LoadUIAtlasCB( string name, UIAtlas atlas, params object[] param );
		public delegate void LoadUIFontCB( string name, Font font, params object[] param );
		public delegate void LoadTextureCB( string name, Texture texture, params object[] param );

		public LoadAssetbundle()
		{
		}

		/// <summary>
		/// Load Prefabs in Bundle.
		/// </summary>
		/// <param name="tableName">Table name.</param>
		/// <param name="url">URL.</param>
		/// <param name="assetBundleKey">Assetbundle Block name.</param>
		/// <param name="prefabName">Prefab name.</param>
		/// <param name="pathType">Path Type.</param>
		/// <param name="version">Version.</param>
		/// <param name="loadComplateCB">Complate Callback.</param>
		/// <param name="param">Parameters.</param>
		public void LoadPrefab( string tableName, string assetBundleKey, string url, string prefabName, Guid uid, OptionManager.EPathType pathType, int version, LoadPrefabComplateCB loadComplateCB, params object[] param )
		{
			GameObject o = null;
			switch( pathType ){
				case OptionManager.EPathType.Develop:
					// Develop reads from the editor's project paths, so this branch only finds
					// assets when running in the editor.
					o = Resources.LoadAssetAtPath( url, typeof(GameObject) ) as GameObject;
					if( o == null ){
						MagiDebug.LogError( "File not found." + url );
					}
					break;
				case OptionManager.EPathType.Live:
					AssetBundle assetBundle;
					if( PatchManager.Instance.FindAssetBundle( assetBundleKey, out assetBundle ) == true ){
						// Bundle entries are looked up by bare file name only, so "UI/Hero.prefab"
						// is loaded as "Hero". Two prefabs with the same file name in one bundle
						// cannot be told apart.
						string name = Path.GetFileNameWithoutExtension( prefabName );
						o = assetBundle.Load( name, typeof(GameObject) ) as GameObject;
					}
					break;
			}

			// Each branch leaves o null when the asset is not found, and so does any path type
			// other than Develop or Live. The store is still keyed by the full prefabName as
			// given, not by the stripped bundle name.
			PrefabManager.Instance.Add( prefabName, o );
		}

		/// <summary>
		/// Load TextAsset in Bundle.
		/// </summary>
		/// <param name="name">Table name.</param>
		/// <param name="url">URL.</param>
		/// <param name="assetBundleKey">Assetbundle Block name.</param>
		/// <param name="pathType">Path Type.</param>
		/// <param name="version">Version.</param>
		/// <param name="loadComplateCB">Complate Callback.</param>
		public void LoadTextAsset( string name, string assetBundleKey, string url, OptionManager.EPathType pathType, int version, LoadTextAssetComplateCB loadComplateCB )
		{
			MemoryStream stream = null;

			switch( pathType ){
				case OptionManager.EPathType.Develop:
					// Possible to load the original asset only in the Editor.
					TextAsset textAsset1 = Resources.LoadAssetAtPath( url, typeof(TextAsset) ) as TextAsset;
					// A missing asset leaves textAsset1 null, so reading bytes throws. The catch
					// logs it and leaves stream null.
					try{
						stream = new MemoryStream( textAsset1.bytes );
					} catch(Exception){
						MagiDebug.LogError( string.Format( "{0}, {1}", name, url ) );
					}
					break;
				case OptionManager.EPathType.Live:
					AssetBundle assetBundle;
					if( PatchManager.Instance.FindAssetBundle( assetBundleKey, out assetBundle ) == true ){
						// Unlike the other loaders, text assets are looked up by name exactly as
						// passed, with no extension stripped.
						TextAsset textAsset2 = assetBundle.Load( name, typeof(TextAsset) ) as TextAsset;

						// It does not have an expansion method of data in TextAsset.
						if( textAsset2 != null ){
							stream = new MemoryStream( textAsset2.bytes );
						}
					}
					break;
			}

			// The callback runs on every path, including failures, so receivers must handle a null
			// stream.
			if( loadComplateCB != null){
				loadComplateCB( name, stream );
			}
		}

		/// <summary>
		/// Load AudioClip in Bundle.
		/// </summary>
		/// <param name="pathName">table name.</param>
		/// <param name="assetBundleKey">Asset bundle name.</param>
		/// <param name="url">URL.</param>
		/// <param name="pathType">Path Type.</param>
		/// <param name="version">Version.</param>
		/// <param name="loadComplateCB">Complate Callback.</param>
		/// <param name="param">Parameters.</param>
		public void LoadAudioClip( string pathName, string assetBundleKey, string url, OptionManager.EPathType pathType, int version, LoadAudioClipCB loadAudioClipCB, AudioClipManager.LoadComplateCB loadComplateCB, params object[] param )
		{
			AudioClip audioClip = null;

			switch( pathType ){
				case OptionManager.EPathType.Develop:
					audioClip = Resources.LoadAssetAtPath( url, typeof(AudioClip) ) as AudioClip;
					if( audioClip == null ){
						string p = string.Empty;
						// The extra parameters are joined with no separator, only to give the
						// error line some context.
						foreach( object o in param ){
							p += o.ToString();
						}
						MagiDebug.LogError( string.Format( "{0}, {1}, {2}, {3}", url, pathName, audioClip, p ) );
					}
					break;
				case OptionManager.EPathType.Live:
					AssetBundle assetBundle;
					if( PatchManager.Instance.FindAssetBundle( assetBundleKey, out assetBundle ) == true ){
						string name = Path.GetFileNameWithoutExtension( pathName );
						audioClip = assetBundle.Load( name, typeof(AudioClip) ) as AudioClip;
					}
					break;
			}

			// As with the other loaders, the callback is invoked even when audioClip is null.
			if( loadAudioClipCB != null){
				// The audio manager's completion callback is passed through untouched, so the
				// receiver can finish the request with the loaded clip.
				loadAudioClipCB( pathName, audioClip, loadComplateCB, param );
			}
		}

		/// <summary>
		/// Load UIAtlas in Bundle.
		/// </summary>
		/// <param name="pathName">table name.</param>
		/// <param name="assetBundleKey">Asset bundle name.</param>
		/// <param name="url">URL.</param>
		/// <param name="pathType">Path Type.</param>
		/// <param name="version">Version.</param>
		/// <param name="loadComplateCB">Complate Callback.</param>
		/// <param name="param">Parameters.</param>
		public void LoadUIAtlas( string pathName, string assetBundleKey, string url, OptionManager.EPathType pathType, int version, LoadUIAtlasCB loadComplateCB, params object[] param )
		{
			UIAtlas atlas = null;

			switch( pathType ){
				case OptionManager.EPathType.Develop:
					atlas = Resources.LoadAssetAtPath( url, typeof(UIAtlas) ) as UIAtlas;
					if( atlas == null ){
						MagiDebug.LogError( string.Format( "{0}, {1}, {2}", url, pathName, atlas ) );
					}
					break;
				case OptionManager.EPathType.Live:
					AssetBundle assetBundle;
					if( PatchManager.Instance.FindAssetBundle( assetBundleKey, out assetBundle ) == true ){
						string name = Path.GetFileNameWithoutExtension( pathName );
						atlas = assetBundle.Load( name, typeof(UIAtlas) ) as UIAtlas;
					}
					break;
			}

			// The callback receives pathName, not the stripped bundle name, so callers match
			// results by their own key.
			if( loadComplateCB != null){
				loadComplateCB( pathName, atlas, param );
			}
		}

		/// <summary>
		/// Load UIFont in Bundle.
		/// </summary>
		/// <param name="pathName">table name.</param>
		/// <param name="assetBundleKey">Asset bundle name.</param>
		/// <param name="url">URL.</param>
		/// <param name="pathType">Path Type.</param>
		/// <param name="version">Version.</param>
		/// <param name="loadComplateCB">Complate Callback.</param>
		/// <param name="param">Parameters.</param>
		public void LoadUIFont( string pathName, string assetBundleKey, string url, OptionManager.EPathType pathType, int version, LoadUIFontCB loadComplateCB, params object[] param )
		{
			Font font = null;

			switch( pathType ){
				case OptionManager.EPathType.Develop:
					font = Resources.LoadAssetAtPath( url, typeof(Font) ) as Font;
					if( font == null ){
						MagiDebug.LogError( string.Format( "{0}, {1}, {2}", url, pathName, font ) );
					}
					break;
				case OptionManager.EPathType.Live:
					AssetBundle assetBundle;
					if( PatchManager.Instance.FindAssetBundle( assetBundleKey, out assetBundle ) == true ){
						string name = Path.GetFileNameWithoutExtension( pathName );
						font = assetBundle.Load( name, typeof(Font) ) as Font;
					}
					break;
			}

			if( loadComplateCB != null){
				loadComplateCB( pathName, font, param );
			}
		}

		/// <summary>
		/// Load Texture in Bundle.
		/// </summary>
		/// <param name="pathName">table name.</param>
		/// <param name="assetBundleKey">Asset bundle name.</param>
		/// <param name="url">URL.</param>
		/// <param name="pathType">Path Type.</param>
		/// <param name="version">Version.</param>
		/// <param name="loadComplateCB">Complate Callback.</param>
		/// <param name="param">Parameters.</param>
		public void LoadTexture( string pathName, string assetBundleKey, string url, OptionManager.EPathType pathType, int version, LoadTextureCB loadComplateCB, params object[] param )
		{
			Texture texture = null;

			switch( pathType ){
				case OptionManager.EPathType.Develop:
					texture = Resources.LoadAssetAtPath( url, typeof(Texture) ) as Texture;
					if( texture == null ){
						MagiDebug.LogError( string.Format( "{0}, {1}, {2}", url, pathName, texture ) );
					}
					break;
				case OptionManager.EPathType.Live:
					AssetBundle assetBundle;
					if( PatchManager.Instance.FindAssetBundle( assetBundleKey, out assetBundle ) == true ){
						string name = Path.GetFileNameWithoutExtension( pathName );
						texture = assetBundle.Load( name, typeof(Texture) ) as Texture;
					}
					break;
			}

			if( loadComplateCB != null){
				loadComplateCB( pathName, texture, param );
			}
		}
	}
}

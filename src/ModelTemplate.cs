using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The animation data of one model kind (its mdata): per animator layer and state, the timed
/// events, the visibility keys and the transitions. It is read from the table named by the
/// model's mdata file name, once per name, and shared by every model using it.
///
/// Table columns: nID, nLayer, szState (state name as the animator reports it, hashed with
/// Animator.StringToHash), szType and fTime (normalized time; for TRANSITION the end time), then
/// by type:
///   HITDATA      -
///   EFFECT       szName (prefab path), szDummy, szPoint, szEuler, szScale (x#y#z), nHitEnable, nAttachParent
///   FUNCTION     szName (method name)
///   CAMERASHAKE  nShakeType, nShakeCount, szShakeAmount, szRotationAmount, fDistance, fSpeed, fDecay, fGuiShake, nTimeScale
///   CAMERAMOVE   szNodes (x#y#z#x#y#z...), nEndPoint, fSpeed, szEaseType (iTween.EaseType name)
///   VISIBILITY   szName (mesh node name), fAlpha
///   TRANSITION   szCondition (name#value#name#value...)
/// Rows of one state are listed in time order.
/// </summary>
public class ModelTemplate
{
	/// <summary>
	/// One animator integer parameter and its value.
	/// </summary>
	public struct SCondition
	{
		public string name;
		public float value;
	}

	/// <summary>
	/// Shows (alpha above 0.2) or hides the named mesh node at normalizedTime.
	/// </summary>
	public class VisibilityKey
	{
		public string name;
		public float normalizedTime;
		public float alpha;
	}

	private static Dictionary<string, ModelTemplate> templates_ = new Dictionary<string, ModelTemplate>();

	private bool loaded_ = false;
	private TableManager requestedBy_ = null;

	// layer -> state name hash -> data
	private Dictionary<int, Dictionary<int, List<MagiMecanimEvent>>> events_ = new Dictionary<int, Dictionary<int, List<MagiMecanimEvent>>>();
	private Dictionary<int, Dictionary<int, List<VisibilityKey>>> visibilityKey_ = new Dictionary<int, Dictionary<int, List<VisibilityKey>>>();
	private Dictionary<int, Dictionary<int, List<MecanimTransition>>> transitions_ = new Dictionary<int, Dictionary<int, List<MecanimTransition>>>();

	/// <summary>
	/// Returns the template of this mdata name, asking TableManager for its table the first time.
	/// The template stays empty until the table has loaded. An empty name gives an empty template.
	/// </summary>
	public static ModelTemplate CreateTemplate( string mdataFileName )
	{
		if( string.IsNullOrEmpty( mdataFileName ) || TableManager.Instance == null )
		{
			return new ModelTemplate();
		}

		string tableName = mdataFileName.ToLower();
		ModelTemplate template;
		if( !templates_.TryGetValue( tableName, out template ) )
		{
			template = new ModelTemplate();
			templates_.Add( tableName, template );
		}

		// A request of a table manager that has gone since (a new start) is asked again.
		if( !template.loaded_ && template.requestedBy_ != TableManager.Instance )
		{
			template.requestedBy_ = TableManager.Instance;
			TableManager.LoadComplateCB cb = template.TableListLoadComplateCB;
			TableManager.Instance.AddTable( tableName, cb );
		}

		return template;
	}

	public Dictionary<int, Dictionary<int, List<VisibilityKey>>> GetVisibilityKey()
	{
		return visibilityKey_;
	}

	/// <summary>
	/// The events of a state in time order, or null when it has none.
	/// </summary>
	public MagiMecanimEvent[] GetEvents( int layer, int stateNameHash )
	{
		Dictionary<int, List<MagiMecanimEvent>> states;
		if( !events_.TryGetValue( layer, out states ) )
		{
			return null;
		}
		List<MagiMecanimEvent> list;
		if( !states.TryGetValue( stateNameHash, out list ) )
		{
			return null;
		}
		return list.ToArray();
	}

	/// <summary>
	/// The first transition out of the state whose conditions are all among the given ones (same
	/// name and value). A transition without conditions matches any. Null when none matches.
	/// </summary>
	public MecanimTransition FindTransition( int layer, int stateNameHash, SCondition[] conditions )
	{
		Dictionary<int, List<MecanimTransition>> states;
		if( !transitions_.TryGetValue( layer, out states ) )
		{
			return null;
		}
		List<MecanimTransition> list;
		if( !states.TryGetValue( stateNameHash, out list ) )
		{
			return null;
		}

		foreach( MecanimTransition transition in list )
		{
			bool match = true;
			foreach( SCondition need in transition.conditions )
			{
				bool found = false;
				if( conditions != null )
				{
					foreach( SCondition given in conditions )
					{
						if( given.name == need.name && given.value.Equals( need.value ) )
						{
							found = true;
							break;
						}
					}
				}
				if( !found )
				{
					match = false;
					break;
				}
			}
			if( match )
			{
				return transition;
			}
		}
		return null;
	}

	public void TableListLoadComplateCB( MagiTable.Table table )
	{
		events_.Clear();
		visibilityKey_.Clear();
		transitions_.Clear();

		foreach( int key in table.Line.Keys )
		{
			int layer;
			string state;
			string type;
			float time;
			table.GetInt( out layer, key, "nLayer" );
			table.GetString( out state, key, "szState" );
			table.GetString( out type, key, "szType" );
			table.GetFloat( out time, key, "fTime" );
			int hash = Animator.StringToHash( state );

			switch( type )
			{
			case "TRANSITION":
				{
					MecanimTransition transition = new MecanimTransition();
					transition.endTime = time;
					string[] cond;
					table.GetStringSplit( out cond, key, "szCondition", false, '#' );
					List<SCondition> conditionList = new List<SCondition>();
					for( int i = 0; i + 1 < cond.Length; i += 2 )
					{
						SCondition c = new SCondition();
						c.name = cond[i];
						float.TryParse( cond[i + 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out c.value );
						conditionList.Add( c );
					}
					transition.conditions = conditionList.ToArray();
					GetList( transitions_, layer, hash ).Add( transition );
				}
				break;
			case "VISIBILITY":
				{
					VisibilityKey vk = new VisibilityKey();
					vk.normalizedTime = time;
					table.GetString( out vk.name, key, "szName" );
					table.GetFloat( out vk.alpha, key, "fAlpha" );
					GetList( visibilityKey_, layer, hash ).Add( vk );
				}
				break;
			case "HITDATA":
			case "EFFECT":
			case "FUNCTION":
			case "CAMERASHAKE":
			case "CAMERAMOVE":
				{
					MagiMecanimEvent ev = ReadEvent( table, key, type );
					ev.normalizedTime_ = time;
					GetList( events_, layer, hash ).Add( ev );
				}
				break;
			}
		}

		loaded_ = true;
		TableManager.Instance.RemoveTable( table.Name );
	}

	MagiMecanimEvent ReadEvent( MagiTable.Table table, int key, string type )
	{
		MagiMecanimEvent ev = new MagiMecanimEvent();
		int flag;

		switch( type )
		{
		case "HITDATA":
			ev.DataType = MagiMecanimEvent.EDataType.HitData;
			break;
		case "EFFECT":
			{
				ev.DataType = MagiMecanimEvent.EDataType.Effect;
				MagiMecanimEvent.SEffectData effect = ev.effectData_;
				table.GetString( out effect.dummy_, key, "szDummy" );
				effect.point_ = GetVector( table, key, "szPoint", Vector3.zero );
				effect.euler_ = GetVector( table, key, "szEuler", Vector3.zero );
				effect.scale_ = GetVector( table, key, "szScale", Vector3.one );
				table.GetInt( out flag, key, "nHitEnable" );
				effect.effectHitEnable_ = flag.Equals( 1 );
				table.GetInt( out flag, key, "nAttachParent" );
				effect.attachParent_ = flag.Equals( 1 );

				// The prefab arrives later; until then Model skips the event.
				string prefab;
				table.GetString( out prefab, key, "szName" );
				if( prefab != string.Empty && PrefabManager.Instance != null )
				{
					Magi.LoadAssetbundle.LoadPrefabComplateCB cb = EffectPrefabComplateCB;
					PrefabManager.Instance.LoadPrefab( string.Empty, prefab, Guid.NewGuid(), cb, ev );
				}
			}
			break;
		case "FUNCTION":
			ev.DataType = MagiMecanimEvent.EDataType.FunctionCall;
			table.GetString( out ev.functionCall_.functionName_, key, "szName" );
			break;
		case "CAMERASHAKE":
			{
				ev.DataType = MagiMecanimEvent.EDataType.CameraShake;
				MagiMecanimEventCameraShake shake = ev.cameraShake_;
				table.GetInt( out flag, key, "nShakeType" );
				shake.shakeType = (CameraRumble.ShakeType)flag;
				table.GetInt( out shake.numberOfShakes, key, "nShakeCount" );
				shake.shakeAmount = GetVector( table, key, "szShakeAmount", Vector3.zero );
				shake.rotationAmount = GetVector( table, key, "szRotationAmount", Vector3.zero );
				table.GetFloat( out shake.distance, key, "fDistance" );
				table.GetFloat( out shake.speed, key, "fSpeed" );
				table.GetFloat( out shake.decay, key, "fDecay" );
				table.GetFloat( out shake.guiShakeModifier, key, "fGuiShake" );
				table.GetInt( out flag, key, "nTimeScale" );
				shake.multiplyByTimeScale = flag.Equals( 1 );
			}
			break;
		case "CAMERAMOVE":
			{
				ev.DataType = MagiMecanimEvent.EDataType.CameraMove;
				MagiMecanimEvent.SCameraMove move = ev.cameraMove_;
				float[] nodes;
				table.GetFloatSplit( out nodes, key, "szNodes", false, '#' );
				move.nodeList = new List<Vector3>();
				for( int i = 0; i + 2 < nodes.Length; i += 3 )
				{
					move.nodeList.Add( new Vector3( nodes[i], nodes[i + 1], nodes[i + 2] ) );
				}
				move.nodeCount = move.nodeList.Count;
				table.GetInt( out flag, key, "nEndPoint" );
				move.endPoint = flag.Equals( 1 );
				table.GetFloat( out move.speed, key, "fSpeed" );
				string ease;
				table.GetString( out ease, key, "szEaseType" );
				move.nodeType = iTween.EaseType.linear;
				if( ease != string.Empty && Enum.IsDefined( typeof( iTween.EaseType ), ease ) )
				{
					move.nodeType = (iTween.EaseType)Enum.Parse( typeof( iTween.EaseType ), ease );
				}
			}
			break;
		}

		return ev;
	}

	void EffectPrefabComplateCB( string tableName, GameObject go, Guid uid, string name, params object[] param )
	{
		MagiMecanimEvent ev = param[0] as MagiMecanimEvent;
		ev.effectData_.effectObject_ = go;
	}

	static Vector3 GetVector( MagiTable.Table table, int key, string column, Vector3 defaultValue )
	{
		float[] v;
		table.GetFloatSplit( out v, key, column, false, '#' );
		if( v.Length < 3 )
		{
			return defaultValue;
		}
		return new Vector3( v[0], v[1], v[2] );
	}

	static List<T> GetList<T>( Dictionary<int, Dictionary<int, List<T>>> data, int layer, int hash )
	{
		Dictionary<int, List<T>> states;
		if( !data.TryGetValue( layer, out states ) )
		{
			states = new Dictionary<int, List<T>>();
			data.Add( layer, states );
		}
		List<T> list;
		if( !states.TryGetValue( hash, out list ) )
		{
			list = new List<T>();
			states.Add( hash, list );
		}
		return list;
	}
}

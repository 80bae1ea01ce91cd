using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One timed event of an animator state, read from the mdata table by ModelTemplate. Model fires
/// it once per loop when the state's normalized time reaches normalizedTime_.
/// </summary>
[Serializable]
public class MagiMecanimEvent
{
	public enum EDataType
	{
		HitData,
		Effect,
		FunctionCall,
		CameraShake,
		CameraMove,
	}

	/// <summary>
	/// An effect prefab spawned at a dummy of the model.
	/// </summary>
	[Serializable]
	public class SEffectData
	{
		public GameObject effectObject_ = null;
		public string dummy_ = string.Empty;
		public Vector3 point_ = Vector3.zero;
		public Vector3 euler_ = Vector3.zero;
		public Vector3 scale_ = Vector3.one;
		public bool effectHitEnable_ = false;
		public bool attachParent_ = false;
	}

	/// <summary>
	/// A method of the model's object called by SendMessage.
	/// </summary>
	[Serializable]
	public class SFunctionCall
	{
		public string functionName_ = string.Empty;
	}

	/// <summary>
	/// A camera path: nodes are offsets from the model, scaled by the model's scale.
	/// </summary>
	[Serializable]
	public class SCameraMove
	{
		public int nodeCount = 0;
		public bool endPoint = false;
		public List<Vector3> nodeList = new List<Vector3>();
		public float speed = 1.0f;
		public iTween.EaseType nodeType = iTween.EaseType.linear;
	}

	private EDataType dataType_ = EDataType.HitData;

	public float normalizedTime_ = 0.0f;
	/// <summary>
	/// The model that fired the event; Model sets it before it sends a hit.
	/// </summary>
	[HideInInspector]
	public Transform parent_ = null;

	public SEffectData effectData_ = new SEffectData();
	public SFunctionCall functionCall_ = new SFunctionCall();
	public MagiMecanimEventCameraShake cameraShake_ = new MagiMecanimEventCameraShake();
	public SCameraMove cameraMove_ = new SCameraMove();

	public EDataType DataType
	{
		get { return dataType_; }
		set { dataType_ = value; }
	}
}

/*
 * Builds a character from part prefabs. SetParts destroys the current parts and starts one
 * asynchronous prefab load per file name. When a load completes, the callback instantiates the
 * prefab, binds its SkinnedMeshRenderer to bones found by name under this object, parents the part
 * here and records it by file name. Each load is tagged with a fresh Guid held in pendingLoads_,
 * and a callback whose Guid is no longer in that set is dropped. SetParts and OnDestroy both clear
 * the set. currentConfiguration_ holds the instances, and OnDestroy destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterCustomization : MonoBehaviour
{
	public string[] partsFileNameTemp_;
	
	private string[] partsFileName_;
	
	private Dictionary<string, GameObject>	currentConfiguration_ = new Dictionary<string, GameObject>();
	
	private HashSet<System.Guid> pendingLoads_ = new HashSet<System.Guid>();
	
	private void OnDestroy()
	{
		foreach(GameObject it in currentConfiguration_.Values)
		{
			Destroy(it);
		}
		
		pendingLoads_.Clear();
		currentConfiguration_ = null;
		partsFileName_ = null;
		partsFileNameTemp_ = null;
	}
	
	/// <summary>
	/// For each name in the part's bone list, takes the first Transform under root with that name.
	/// A name with no match adds nothing, so the bones array can be shorter than the name list. The
	/// root bone is matched the same way and is left unchanged when no name matches. Returns root
	/// itself.
	/// </summary>
	public GameObject Generate(GameObject root, GameObject goPart) 
	{
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		Transform[] bones = root.GetComponentsInChildren<Transform>();
		List<Transform> constructBones = new List<Transform>();
		
		CharacterPartData part = goPart.GetComponent<CharacterPartData>();
		SkinnedMeshRenderer partRenderer = part.GetSkinnedMeshRenderer();
		
		// 各パーツのサブメッシュをコンバインインスタンスのリストに追加
		for (int submIdx = 0 ; submIdx < partRenderer.sharedMesh.subMeshCount ; ++submIdx) 
		{
			CombineInstance combineInstance;
			combineInstance = new CombineInstance();
			combineInstance.mesh = partRenderer.sharedMesh;
			combineInstance.subMeshIndex = submIdx;
			combineInstances.Add(combineInstance);
		}
 
		// パーツメッシュのボーンとルートボーンをキャラクタのスケルトンにバインド
		foreach(string bone in part.GetBoneNames()) 
		{
			foreach(Transform it in bones) 
			{
				if(it.name == bone) 
				{
					constructBones.Add(it);
					break;
				}	
			}
		}
		
		partRenderer.bones = constructBones.ToArray();		
 
		string rootBoneName = part.GetRootBoneName();
		foreach(Transform it in bones) 
		{
			if(it.name == rootBoneName) 
			{
				partRenderer.rootBone = it;
				break;
			}
		}
		
		goPart.transform.parent = this.gameObject.transform;

		return root;
	}
	//パーツモデルをまとめてクリアする。
	private void ClearParts()
	{
		foreach(KeyValuePair<string, GameObject> it in this.currentConfiguration_)
		{
			//ゲームオブジェクトが存在するのなら削除する（破棄する）
			if(it.Value != null)
			{
				Destroy(it.Value);
			}
		}
		this.currentConfiguration_.Clear();
	}
	
	//パーツのModelのPrefabを色々な方法で取ってくる
	public void SetParts(string[] partsFileName)
	{
		ClearParts();
		this.pendingLoads_.Clear();
		
		this.partsFileName_ = partsFileName;
		
		for(int i=0; i<this.partsFileName_.Length; i++)
		{
			LoadPrefab(this.partsFileName_[i]);
		}
	}

	/// <summary>
	/// param[0] is the file name that LoadPrefab passes as its last argument, and it becomes the
	/// dictionary key. A file name listed twice in one SetParts call makes the second Add throw
	/// ArgumentException.
	/// </summary>
	private void LoadPrefabComplateCB(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
	{
		if(!this.pendingLoads_.Remove(uid))
		{
			return;
		}
		
		if(go == null)
		{
			return;
		}
			
		GameObject PartGameObject = Instantiate(go) as GameObject;
		
		Generate(this.gameObject, PartGameObject);
		
		this.currentConfiguration_.Add(param[0] as string, PartGameObject);
	}
	
	private void LoadPrefab(string filename)
	{
		Magi.LoadAssetbundle.LoadPrefabComplateCB loadPrefabComplate = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPrefabComplateCB);
		System.Guid uid = System.Guid.NewGuid();
		this.pendingLoads_.Add(uid);
		PrefabManager.Instance.LoadPrefab(string.Empty, filename, uid, loadPrefabComplate, filename);
	}
}

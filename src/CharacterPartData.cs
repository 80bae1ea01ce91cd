/*
 * Inspector data for one part prefab: the bone names and root bone name that
 * CharacterCustomization matches against the skeleton, plus the part's renderer cast to
 * SkinnedMeshRenderer.
 */
using UnityEngine;

public class CharacterPartData: MonoBehaviour 
{
	public string[]	boneNames;
	public string	rootBoneName;
	
	public SkinnedMeshRenderer GetSkinnedMeshRenderer()
	{
		return (SkinnedMeshRenderer)this.gameObject.renderer;
	}
 
	public string[] GetBoneNames()
	{
		return this.boneNames;
	}
 
	public string GetRootBoneName()
	{
		return this.rootBoneName;
	}
	
	private void OnDestroy()
	{
		boneNames = null;
	}
}

/*
 * Shows one character in detail: a short info card, stats for a chosen awakening step, arrows that
 * step through the awakening levels and along the evolution group, and a 3D model that can be
 * rotated by dragging. OpenFrame and Refresh share the same setup, and Refresh keeps the existing
 * evolution group. The model loads asynchronously, and pendingLoadUid tags the newest request so
 * that CreateCharacter, CloseFrame and the load callback agree on which result to keep. LateUpdate
 * pins the model to characterPos each frame and then handles dragging.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LoadPrefabComplateCB = Magi.LoadAssetbundle.LoadPrefabComplateCB;

public class UIBookCharacterDetail : MonoBehaviour {
	/// <summary>
	/// Scales mouse movement into rotation each frame; see DragCharacter.
	/// </summary>
	private float rotSpeed = 60;
	
	public Vector3 characterPos;
	public UICharacterIcon uiCharacterShortInfo;
	public UICharacterDetailInfo uiCharacterDetailInfo;
	public UIButton leftBtn;
	public UIButton rightBtn;
	public GameObject leftSelectBtn;
	public GameObject rightSelectBtn;

	CharacterTableManager.CTable characterTable;
	List<CharacterTableManager.CTable> evolutionGroup;
	Character character;
	GameObject dragObj;
	Vector3 lastDragPlayerPosition;
	bool isMouseDown = false;
	/// <summary>
	/// Selected awakening step, kept in 0 to grade - 1 and reset to 0 whenever a character is
	/// shown.
	/// </summary>
	int awakePoint;
	/// <summary>
	/// Id of the latest model load; Guid.Empty means no load result is wanted.
	/// </summary>
	Guid pendingLoadUid = Guid.Empty;

	void LateUpdate() {
		if (character != null) {
			// Reapplied each frame so the model stays at characterPos whatever else moves it.
			character.gameObject.transform.localPosition = characterPos;
		}
		DragCharacter();
	}

	public void OpenFrame(CharacterTableManager.CTable currentCharacterTable, List<CharacterTableManager.CTable> evoList) {
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		characterTable = currentCharacterTable;
		evolutionGroup = evoList;
		awakePoint = 0;

		// Grade 1 has only step 0, so both arrows start disabled; UpdateArrowButton below sets
		// them again from awakePoint.
		bool isActive = !characterTable.grade.Equals(1);
		leftBtn.isEnabled = isActive;
		rightBtn.isEnabled = isActive;
		if (evolutionGroup != null) {
			// The evolution buttons show only when a neighbour exists: in a group of three, index
			// 0 shows only the right one, index 2 only the left one, and a character not in the
			// group (-1) hides both.
			int index = evolutionGroup.FindIndex(a => a.Equals(characterTable));
			leftSelectBtn.SetActive(index < 0 ? false : !index.Equals(0));
			rightSelectBtn.SetActive(index < 0 ? false  : !index.Equals(evolutionGroup.Count - 1));
		}
		uiCharacterShortInfo.SetItem(currentCharacterTable, 1);
		// Stats use level grade * CharacterLevelFactor and the current awakening step.
		uiCharacterDetailInfo.OpenFrame(currentCharacterTable, characterTable.grade * ClientDataManager.Instance.CharacterLevelFactor, awakePoint);
		UpdateArrowButton();
		CreateCharacter();
	}

	public void Refresh(CharacterTableManager.CTable currentCharacterTable) {
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		characterTable = currentCharacterTable;
		awakePoint = 0;
		bool isActive = !characterTable.grade.Equals(1);
		leftBtn.isEnabled = isActive;
		rightBtn.isEnabled = isActive;
		if (evolutionGroup != null) {
			int index = evolutionGroup.FindIndex(a => a.Equals(characterTable));
			leftSelectBtn.SetActive(index < 0 ? false : !index.Equals(0));
			rightSelectBtn.SetActive(index < 0 ? false  : !index.Equals(evolutionGroup.Count - 1));
		}
		uiCharacterShortInfo.SetItem(currentCharacterTable, 1);
		uiCharacterDetailInfo.OpenFrame(currentCharacterTable, characterTable.grade * ClientDataManager.Instance.CharacterLevelFactor, awakePoint);
		UpdateArrowButton();
		CreateCharacter();
	}

	public void CloseFrame() {
		uiCharacterDetailInfo.CloseFrame();
		pendingLoadUid = Guid.Empty;
		DestroyCharacter();
		gameObject.SetActive(false);
	}

	public void OnLeft() {
		// book tutorial
		if (TutorialManager.Instance.CheckTutorialProgress) {
			bool beginSeq = true;
			if (TutorialManager.Instance.CheckSelectEventSequence(out beginSeq)) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		// Steps down one awakening level, clamped to 0 to grade - 1; for grade 3, repeated presses
		// go 2, 1, 0, 0.
		awakePoint = Mathf.Clamp(awakePoint -= 1, 0, characterTable.grade - 1);
		UpdateArrowButton();
		uiCharacterDetailInfo.OpenFrame(characterTable, characterTable.grade * ClientDataManager.Instance.CharacterLevelFactor, awakePoint);
	}

	public void OnRight() {
		// book tutorial
		if (TutorialManager.Instance.CheckTutorialProgress) {
			bool beginSeq = true;
			if (TutorialManager.Instance.CheckSelectEventSequence(out beginSeq)) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		awakePoint = Mathf.Clamp(awakePoint += 1, 0, characterTable.grade - 1);
		UpdateArrowButton();
		uiCharacterDetailInfo.OpenFrame(characterTable, characterTable.grade * ClientDataManager.Instance.CharacterLevelFactor, awakePoint);
	}

	/// <summary>
	/// Left is disabled at step 0 and right at the last step grade - 1; for grade 1 both are
	/// disabled.
	/// </summary>
	void UpdateArrowButton() {
		leftBtn.isEnabled = !awakePoint.Equals(0);
		rightBtn.isEnabled = !awakePoint.Equals(characterTable.grade - 1);
	}

	public void OnLeftSelect() {
		// book tutorial
		if (TutorialManager.Instance.CheckTutorialProgress) {
			bool beginSeq = true;
			if (TutorialManager.Instance.CheckSelectEventSequence(out beginSeq)) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		if (evolutionGroup != null) {
			// Moves to the previous evolution; Refresh keeps the group and reloads the model.
			int index = evolutionGroup.FindIndex(a => a.Equals(characterTable));
			int target = index -1;
			if (target >= 0) {
				Refresh(evolutionGroup[target]);
			}
		}
	}

	public void OnRightSelect() {
		// book tutorial
		if (TutorialManager.Instance.CheckTutorialProgress) {
			bool beginSeq = true;
			if (TutorialManager.Instance.CheckSelectEventSequence(out beginSeq)) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		if (evolutionGroup != null) {
			int index = evolutionGroup.FindIndex(a => a.Equals(characterTable));
			int target = index + 1;
			if (target < evolutionGroup.Count) {
				Refresh(evolutionGroup[target]);
			}
		}
	}

	void CreateCharacter() {
		// destroy character
		DestroyCharacter();

		// new character
		LoadPrefabComplateCB loadComplateCallback = new LoadPrefabComplateCB(LoadCharacterCompleteCB);
		// A new id per request makes LoadCharacterCompleteCB drop any load still in flight for an
		// earlier character.
		pendingLoadUid = Guid.NewGuid();
		CharacterManager.Instance.LoadFromTable(characterTable.id, pendingLoadUid, string.Empty, loadComplateCallback);
	}

	void DestroyCharacter() {
		if (character != null) {
			GameObject.Destroy(character.gameObject);
		}
	}

	void DragCharacter() {
		// On press, a ray from the effect camera picks the drag target. Only objects tagged
		// Character start a drag, and a hit on Team_Player_Slot rotates the whole character
		// instead of the hit part.
		if (Input.GetMouseButtonDown(0)) {
			if (character == null) {
				return;
			}
			
			RaycastHit hit;
			Ray ray = LobbySceneScriptManager.Instance.m_Effect_Camera.ScreenPointToRay(Input.mousePosition);
			Physics.Raycast(ray, out hit);
			if (hit.collider != null && hit.collider.gameObject != null) {
				dragObj = hit.collider.gameObject;
				if (dragObj != null && dragObj.CompareTag("Character")) {
					isMouseDown = true;
					lastDragPlayerPosition = Input.mousePosition;
					if (dragObj.name.Equals("Team_Player_Slot")) {
						dragObj = character.gameObject;
					}
				} else {
					isMouseDown = false;
					dragObj = null;
				}
			}
		}

		if (Input.GetMouseButton(0)) {
			if (isMouseDown && dragObj != null) {
				// Rotation is the horizontal mouse delta times rotSpeed * deltaTime: with a
				// 10-pixel move left and deltaTime 0.02, rot is 1.2 and the target turns 12
				// degrees about the up axis; moving right turns it the other way.
				float rot = rotSpeed * Time.deltaTime;
				if (Input.mousePosition.x < lastDragPlayerPosition.x) {
					dragObj.transform.Rotate(Vector3.up * (lastDragPlayerPosition.x -  Input.mousePosition.x) * rot);
				} else if (Input.mousePosition.x > lastDragPlayerPosition.x) {
					dragObj.transform.Rotate(Vector3.down * (Input.mousePosition.x - lastDragPlayerPosition.x) * rot);
				}
			}
			// Updated every frame the button is held, so each frame rotates only by that frame's
			// movement.
			lastDragPlayerPosition = Input.mousePosition;
		}

		if (Input.GetMouseButtonUp(0)) {
			isMouseDown = false;
			dragObj = null;
		}
	}

	void LoadCharacterCompleteCB(string tableName, GameObject go, Guid uid, string name, params object[] param) {
		// Results with no object, or for a request that is no longer the latest (including after
		// CloseFrame), are ignored.
		if (go == null || uid != pendingLoadUid) {
			return;
		}
		pendingLoadUid = Guid.Empty;

		GameObject _go = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, go);
		// The instance's scale is multiplied by 360; for a prefab with x scale 1, model.scale
		// becomes table scale * 136.8.
		_go.transform.localScale *= (360f);
		// The prefab must carry Character and Model components, since both are used below without
		// checks.
		character = _go.GetComponent<Character>();

		Model model = _go.GetComponent<Model>();
		PlayerController player = _go.GetComponent<PlayerController>();
		AICharacter aiCharacter = _go.GetComponent<AICharacter>();
		NavMeshAgent navAgent = _go.GetComponent<NavMeshAgent>();
		
		float ChaObjScale = _go.transform.localScale.x;
		model.scale = characterTable.scale * ChaObjScale * (0.38f);
		_go.transform.localPosition = characterPos;

		// Player control, AI and navigation components are switched off so the model stays still
		// in the book.
		if (player != null) {
			player.enabled = false;
		}
		if (aiCharacter != null) {
			aiCharacter.enabled = false;
		}
		if (navAgent != null) {
			navAgent.enabled = false;
		}
		character.UID = uid;
		character.Name = name;
		// tableName must be a numeric string, or Convert.ToInt32 throws.
		character.tableID = Convert.ToInt32(tableName);
		character.lobbyState = Character.LobbyState.Type_SelectedStay;

		// The model is turned 180 degrees around the vertical axis.
		Quaternion newRot = Quaternion.identity;
		newRot.eulerAngles = new Vector3(0f, 180f, 0f);
		character.transform.rotation = newRot;
	}

	void OnDestroy() {
		pendingLoadUid = Guid.Empty;
		leftBtn = null;
		rightBtn = null;
		leftSelectBtn = null;
		rightSelectBtn = null;
		characterTable = null;
		character = null;
		dragObj = null;
		evolutionGroup = null;
	}
}

using UnityEngine;

/// <summary>
/// The stage being played. It lives with the other managers across scenes. ClearStage drops the
/// stage; the next Update loads the row of ClientDataManager.SelectedStage as a copy of the stage
/// table row (so the mid-boss rotation starts fresh) and starts at step 1 of its sections.
/// </summary>
public class StageManager : MonoBehaviour
{
	private static StageManager instance_ = null;

	public static StageManager Instance
	{
		get { return instance_; }
	}

	/// <summary>
	/// Null until the selected stage's row is loaded.
	/// </summary>
	[HideInInspector]
	public StageTableManager.CTable stageTable = null;

	private int currentStageID;
	private int stageCurStep;
	private int stageMaxStep;

	public int CurrentStageID
	{
		get { return currentStageID; }
	}

	public int StageCurStep
	{
		get { return stageCurStep; }
	}

	/// <summary>
	/// The number of sections of the stage.
	/// </summary>
	public int StageMaxStep
	{
		get { return stageMaxStep; }
	}

	void Awake()
	{
		instance_ = this;
	}

	void Update()
	{
		if(stageTable != null)
			return;

		if(StageTableManager.Instance == null || !StageTableManager.Instance.IsLoadComplate)
			return;

		StageTableManager.CTable table;

		if(StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out table))
		{
			stageTable = new StageTableManager.CTable(table);
			currentStageID = table.id;
			stageCurStep = 1;
			stageMaxStep = table.sectionNum;
		}
	}

	/// <summary>
	/// The team goes on to the next section.
	/// </summary>
	public void NextStep()
	{
		if(stageCurStep < stageMaxStep)
			stageCurStep++;
	}

	public void ClearStage()
	{
		stageTable = null;
		currentStageID = 0;
		stageCurStep = 0;
		stageMaxStep = 0;
	}

	/// <summary>
	/// The last step plays the boss section's music, the others the normal section's.
	/// </summary>
	public void BGM_Start()
	{
		if(stageTable == null)
			return;

		if(stageCurStep.Equals(stageMaxStep) && !string.IsNullOrEmpty(stageTable.bossSectionPath))
		{
			AudioClipManager.Instance.LoadSound(stageTable.bossSectionBGM);
		}
		else
		{
			AudioClipManager.Instance.LoadSound(stageTable.sectionBGM);
		}
	}

	void OnDestroy()
	{
		stageTable = null;
		instance_ = null;
	}
}

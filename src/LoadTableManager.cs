using UnityEngine;

/// <summary>
/// Starts the table managers of the update scene and tells when every one of them has loaded its
/// table: each reports once through ActiveComplete.
/// </summary>
public class LoadTableManager : MonoBehaviour
{
    private static LoadTableManager instance_ = null;
    public static LoadTableManager Instance { get { return instance_; } }

    /// <summary>The table managers that wait, disabled, for StartLoadTable.</summary>
    public MonoBehaviour[] tableManagers;

    private bool isStart_ = false;
    private int activeCount_ = 0;

    public bool ActiveComplete
    {
        set
        {
            if (value)
                ++activeCount_;
        }
    }

    public bool LoadComplete
    {
        get { return isStart_ && activeCount_ >= tableManagers.Length; }
    }

    void Awake()
    {
        instance_ = this;
    }

    public void StartLoadTable()
    {
        isStart_ = true;
        activeCount_ = 0;

        foreach (MonoBehaviour manager in tableManagers)
            manager.enabled = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        tableManagers = null;
    }
}

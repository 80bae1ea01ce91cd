using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tutorial helpers that work on one event sequence row.
/// </summary>
public class TutorialAddIn
{
    private static TutorialAddIn instance_ = null;
    public static TutorialAddIn Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new TutorialAddIn();
            }
            return instance_;
        }
    }

    /// <summary>
    /// The characters a tutorial step hands out without a server request: each number of the
    /// row's szValue is a character code, one of each.
    /// </summary>
    public void TutorialGain(EventSequenceTableManager.EventSequence eventSequence, out List<RewardKeyPair> gainList)
    {
        gainList = new List<RewardKeyPair>();

        for (int i = 0; i < eventSequence.factorArray.Length; ++i)
        {
            gainList.Add(new RewardKeyPair(0, "Character", eventSequence.factorArray[i], 1));
        }
    }
}

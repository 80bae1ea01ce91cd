/*
 * Enumerates skill base-status kinds; None is zero, so a default value reads as None.
 */
using UnityEngine;

public enum ESkillBaseStatus
{
    None
    , Physical
    , Magic
    , Level
    
    , End
}

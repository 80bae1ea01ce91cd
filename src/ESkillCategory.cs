/*
 * Enumerates skill categories; None is zero, so an unset field reads as None.
 */
using UnityEngine;

public enum ESkillCategory
{
    None
    , Active
    , Passtive
    
    , End
}

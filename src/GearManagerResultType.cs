/*
 * Names gear-manager result kinds, Compose as zero and Promote as one, between sentinels.
 */
using UnityEngine;

public enum GearManagerResultType{
    Type_None		= -1,

    Type_Compose,
    Type_Promote,

    Type_End,
}

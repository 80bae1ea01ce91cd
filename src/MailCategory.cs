/*
 * Numbers mail categories 1 to 4; zero is unused and End is 5.
 */
using UnityEngine;

public enum MailCategory
{
    Type_None = -1,
    Type_Sword = 1,
    Type_Point = 2,
    Type_Item = 3,
    Type_Gift = 4,
    Type_End = 5
}

/*
 * Groups integer string-table ids as compile-time constants in the nested ID class, each named
 * STR_ID_ plus its own value, so callers pass a named constant instead of a bare number.
 */
using UnityEngine;

/// <summary>
/// String table ids by name, for MagiStringUtil.
/// </summary>
public static class StringTable
{
    public static class ID
    {
        public const int STR_ID_1103114 = 1103114;
        public const int STR_ID_1103405 = 1103405;
        public const int STR_ID_1103406 = 1103406;
        public const int STR_ID_1111006 = 1111006;
        public const int STR_ID_1112065 = 1112065;
        public const int STR_ID_1112067 = 1112067;
        public const int STR_ID_1112083 = 1112083;
        public const int STR_ID_1112086 = 1112086;
        public const int STR_ID_1112087 = 1112087;
        public const int STR_ID_1112098 = 1112098;
    }
}

/*
 * Internal enum of ten hit kinds, with None as the default zero value.
 */
namespace CYTEREN.UI.Controls;

internal enum HitType
{
    None, Body, UL, UR, LR, LL, L, R, T, B
};

/*
 * Defines five comparison relations, ordered greater through equal to less, valued 0 to 4.
 */
namespace AMSR{
using Microsoft.FSharp.Core;

public enum Relation
{
 great,
 GreaterOrEqual,
 equal,
 LessOrEqual,
 less
}
}

/*
 * Defines two team sides and three role values as plain enums.
 */
using UnityEngine;

public enum Team
{
    Blue,
    Purple,
}

public enum Position
{
    defenderUSV,
    attackerUSV,
    boatUSV
}

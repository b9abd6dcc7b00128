/*
 * Bit flags for tile flips and a 90-degree rotation in bits 24 to 26, which can be combined.
 */
using System;

[Flags]
public enum tk2dTileFlags 
{
    None         = 0,
    FlipX        = 0x01000000,
    FlipY        = 0x02000000,
    Rot90        = 0x04000000
}

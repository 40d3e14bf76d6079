/*
 * Declares a serializable block record that adds no fields to DBDataBlock.
 */
using System;

[Serializable]
public class DBDataFilledBlock : DBDataBlock
{
}

using System;

/// <summary>
/// Thrown when a bought or given item finds no free slot.
/// </summary>
public class NotEnoughEmptySlotsException : Exception
{
}

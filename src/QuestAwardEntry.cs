/*
 * Serializable pair of an award item and how many of it to give.
 */
using System;

[Serializable]
public class QuestAwardEntry
{
    public AbstractItem item;
    public int count;
}

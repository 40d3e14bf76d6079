/*
 * Declares an empty class with no members or behaviour.
 */
using System;
using Random = System.Random;


public class MapGenerator
{
}

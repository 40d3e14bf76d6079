/*
 * Declares DBSaveController, a MonoBehaviour with no fields or methods.
 */
using NorbeLor.Tunnel;
using Siaqo;
using UnityEngine;

public class DBSaveController : MonoBehaviour
{
}

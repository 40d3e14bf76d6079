/*
 * Registers this component as the Singleton<Inventory> instance when it awakes.
 */
using UnityEngine;

public class Inventory : Singleton<Inventory> {
    public Inventory() {
    }

    void Awake() {
        Singleton<Inventory>.Instance = this;
    }
}

/*
 * Exercises 2D physics with game components. A box falling onto a ground collider must first fall
 * freely, then rest on top with GroundCheckBehaviour reporting contact. A kinematic body moved by
 * velocity through a trigger must raise enter, stay and exit on ReferedTrigger's events and on its
 * own TriggerHelper, each once per crossing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PhysicsTests
{
    [Fact]
    public void AFallingBodyLandsOnTheGroundAndGroundCheckSeesIt()
    {
        EngineHost.Reset();
        GameObject box = null;
        EngineHost.LoadScene(() =>
        {
            // A 10 by 1 ground centred at the origin has its top at y = 0.5, so the unit box rests
            // with its centre at 1.
            new GameObject("Ground", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(10, 1);
            box = new GameObject("Box", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(GroundCheckBehaviour));
            box.transform.position = new Vector3(0.3f, 3, 0);
        });
        GroundCheckBehaviour check = box.GetComponent<GroundCheckBehaviour>();
        Rigidbody2D body = box.GetComponent<Rigidbody2D>();

        EngineHost.Run(0.3f, 0.02f);
        Assert.False(check.IsCollisioned);
        // After 0.3 s of free fall from y = 3, the drop is about g t²/2 = 9.81 × 0.09 / 2 ≈ 0.44,
        // giving y near 2.56, and the speed is g t ≈ 2.9 downward.
        Assert.InRange(box.transform.position.y, 2.4f, 2.7f);
        Assert.True(body.velocity.y < -2f);

        EngineHost.Run(1.5f, 0.02f);
        Assert.True(check.IsCollisioned);
        Assert.Equal(1f, box.transform.position.y, 2);
        Assert.Equal(0.3f, box.transform.position.x, 4);
        Assert.Equal(0f, body.velocity.y, 2);
    }

    [Fact]
    public void ABodyMovingThroughATriggerRaisesEnterStayAndExitOnBothSides()
    {
        EngineHost.Reset();
        ReferedTrigger trigger = null;
        GameObject mover = null;
        EngineHost.LoadScene(() =>
        {
            trigger = new GameObject("Kennel", typeof(BoxCollider2D), typeof(ReferedTrigger)).GetComponent<ReferedTrigger>();
            trigger.GetComponent<BoxCollider2D>().isTrigger = true;
            // A static collider lying in the trigger: with no Rigidbody2D on either side it raises nothing.
            new GameObject("Wall", typeof(BoxCollider2D)).transform.position = new Vector3(0, 0.5f, 0);
            mover = new GameObject("Dog", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(TriggerHelper));
            mover.transform.position = new Vector3(-3, 0, 0);
            mover.GetComponent<Rigidbody2D>().isKinematic = true;
            mover.GetComponent<Rigidbody2D>().velocity = new Vector2(2, 0);
        });
        List<Collider2D> entered = new List<Collider2D>(), exited = new List<Collider2D>();
        int stays = 0;
        trigger.OnTriggerEnter2DEvent += (s, e) => entered.Add(e.other);
        trigger.OnTriggerStay2DEvent += (s, e) => stays++;
        trigger.OnTriggerExit2DEvent += (s, e) => exited.Add(e.other);
        List<Collider2D> dogEntered = new List<Collider2D>(), dogExited = new List<Collider2D>();
        mover.GetComponent<TriggerHelper>().OnEnter = c => dogEntered.Add(c);
        mover.GetComponent<TriggerHelper>().OnExit = c => dogExited.Add(c);

        // Moving at 2 from x = -3, the circle's edge (radius 0.5) meets the trigger's edge at x =
        // -0.5 after 1 s, so nothing enters in the first 0.9 s.
        EngineHost.Run(0.9f, 0.02f);
        Assert.Empty(entered);

        EngineHost.Run(0.6f, 0.02f);
        Assert.Equal(new Collider2D[] { mover.GetComponent<CircleCollider2D>() }, entered);
        Assert.Equal(new Collider2D[] { trigger.GetComponent<BoxCollider2D>() }, dogEntered);
        // The overlap starts at 1 s, so 0.5 s of this run overlaps, about 25 frames of 0.02 s,
        // hence the range of 20 to 30.
        Assert.InRange(stays, 20, 30);
        Assert.Empty(exited);
        Assert.Empty(dogExited);

        EngineHost.Run(1f, 0.02f);
        // By 2.5 s the centre is at x = 2, past x = 1 where the overlap ends, so each side has
        // seen exactly one exit.
        Assert.Equal(new Collider2D[] { mover.GetComponent<CircleCollider2D>() }, exited);
        Assert.Equal(new Collider2D[] { trigger.GetComponent<BoxCollider2D>() }, dogExited);
        Assert.Single(entered);
        Assert.Single(dogEntered);
    }
}

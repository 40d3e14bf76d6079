// Stand-in for the Unity engine's Physics2D (the engine is not here): plain 2D physics, no physics
// engine. Each fixed step (EngineHost.FixedStepped) it moves the awake bodies, stops dynamic ones at
// the solid colliders in their way, and sends OnCollisionEnter2D / OnCollisionStay2D and
// OnTriggerEnter2D / OnTriggerStay2D / OnTriggerExit2D; its queries (rays, overlaps) answer from the
// enabled colliders on the masked layers, triggers included, where their transforms put them now.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// The rules of a step: a dynamic body adds gravity times its gravityScale and its forces / mass
    /// to its velocity, then moves by velocity * step (or to its MovePosition place), along x and then
    /// along y; on each axis it stops where its solid colliders would enter another solid collider
    /// (one it already overlaps does not hold it), and loses its velocity on that axis. A kinematic
    /// body moves by its velocity alone, through everything. A body turns by its angular velocity
    /// (from AddTorque). Sleeping bodies stay put and start no contact.
    /// Then solid colliders touching (within a skin) a dynamic body's solid collider get
    /// OnCollisionEnter2D on the step the contact begins and OnCollisionStay2D on later steps, and a
    /// trigger overlapping another collider gets OnTriggerEnter2D / Stay2D / Exit2D as the overlap
    /// begins, lasts and ends; a pair needs a Rigidbody2D on at least one side, and both sides hear of
    /// it (each collider's object, and its body's object when that is another). All layers collide.
    /// Colliders are filed in a grid of square cells by their world shapes, which are measured again
    /// only when a collider or a transform above it changes (Transform.Changed).
    /// </summary>
    public static class Physics2D
    {
        const int DefaultRaycastLayers = ~(1 << 2);     // every layer but "Ignore Raycast"
        const float Margin = 1e-4f;     // the overlap a stopped move may end in (rounding)
        const float Skin = 0.005f;      // the gap within which solid colliders touch
        const float Cell = 2f;          // the grid's cell size

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> moved = new List<Collider2D>();   // to refile
        static readonly Dictionary<long, List<Collider2D>> grid = new Dictionary<long, List<Collider2D>>();
        static int usedX0 = int.MaxValue, usedY0 = int.MaxValue, usedX1 = int.MinValue, usedY1 = int.MinValue;
        static int lookups;
        static HashSet<Pair> touching = new HashSet<Pair>();
        static HashSet<Pair> overlapping = new HashSet<Pair>();

        static Physics2D()
        {
            EngineHost.FixedStepped += Simulate;
            EngineHost.Resetting += Forget;
            Transform.Changed += TransformChanged;
        }

        public static Vector2 gravity { get { return new Vector2(0, -9.81f); } }

        // ---- queries ----

        /// <summary>The nearest collider on the ray (direction normalized) within distance; one
        /// that holds the origin is met at distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hit = new RaycastHit2D[1];
            RaycastNonAlloc(origin, direction, hit, distance, layerMask);
            return hit[0];
        }

        /// <summary>The colliders on the ray, nearest first, as many as results holds; the count.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(origin, direction.normalized, distance, layerMask, results.Length);
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        // Walks the grid's cells along the ray from the origin, testing the colliders filed there,
        // until the wanted number of hits lie nearer than the next cell, the distance is run, or the
        // ray has left the filed cells for good. The hits come sorted, nearest first.
        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 dir, float distance, int layerMask, int wanted)
        {
            Refile();
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            lookups++;
            int x = CellOf(origin.x), y = CellOf(origin.y);
            int stepX = Math.Sign(dir.x), stepY = Math.Sign(dir.y);
            float nextX = stepX == 0 ? float.PositiveInfinity : ((x + (stepX > 0 ? 1 : 0)) * Cell - origin.x) / dir.x;
            float nextY = stepY == 0 ? float.PositiveInfinity : ((y + (stepY > 0 ? 1 : 0)) * Cell - origin.y) / dir.y;
            while (true)
            {
                List<Collider2D> cell;
                if (grid.TryGetValue(Key(x, y), out cell))
                    foreach (Collider2D c in cell)
                    {
                        if (c.mark == lookups) continue;
                        c.mark = lookups;
                        float d;
                        if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.WorldShape().Ray(origin, dir, distance, out d))
                            hits.Add(new RaycastHit2D { collider = c, distance = d });
                    }
                hits.Sort((a, b) => a.distance.CompareTo(b.distance));
                float exit = Math.Min(nextX, nextY);
                if (exit > distance || float.IsInfinity(exit) || wanted > 0 && hits.Count >= wanted && hits[wanted - 1].distance <= exit) break;
                if (nextX < nextY)
                {
                    x += stepX;
                    nextX += Cell / Math.Abs(dir.x);
                }
                else
                {
                    y += stepY;
                    nextY += Cell / Math.Abs(dir.y);
                }
                if (Leaving(x, stepX, usedX0, usedX1) || Leaving(y, stepY, usedY0, usedY1)) break;
            }
            return hits;
        }

        // Whether a walk along one axis is past the filed cells and going away from them.
        static bool Leaving(int cell, int step, int first, int last)
        {
            return cell > last && step >= 0 || cell < first && step <= 0;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape2D shape = Shape2D.Circle(point, radius);
            foreach (Collider2D c in Lookup(shape.Min, shape.Max))
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Shape2D.Separation(shape, c.WorldShape()) <= 0) return c;
            return null;
        }

        /// <summary>The body's enabled colliders: on its object or its children, not under another body.</summary>
        internal static List<Collider2D> CollidersOf(Rigidbody2D body)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in body.GetComponentsInChildren<Collider2D>())
                if (c.live && c.Body == body) found.Add(c);
            return found;
        }

        internal static List<Collider2D> SolidCollidersOf(Rigidbody2D body)
        {
            return CollidersOf(body).FindAll(c => !c.isTrigger);
        }

        // ---- the grid ----

        static long Key(int x, int y)
        {
            return ((long)x << 32) | (uint)y;
        }

        static Vector2 Lower(Vector2 a, Vector2 b)
        {
            return new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
        }

        static Vector2 Upper(Vector2 a, Vector2 b)
        {
            return new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
        }

        static int CellOf(float v)
        {
            return (int)Math.Floor(v / Cell);
        }

        internal static void File(Collider2D c)
        {
            Shape2D s = c.WorldShape();
            c.cellX0 = CellOf(s.Min.x);
            c.cellY0 = CellOf(s.Min.y);
            c.cellX1 = CellOf(s.Max.x);
            c.cellY1 = CellOf(s.Max.y);
            for (int x = c.cellX0; x <= c.cellX1; x++)
                for (int y = c.cellY0; y <= c.cellY1; y++)
                {
                    List<Collider2D> cell;
                    if (!grid.TryGetValue(Key(x, y), out cell)) grid[Key(x, y)] = cell = new List<Collider2D>();
                    cell.Add(c);
                }
            c.filed = true;
            usedX0 = Math.Min(usedX0, c.cellX0);
            usedY0 = Math.Min(usedY0, c.cellY0);
            usedX1 = Math.Max(usedX1, c.cellX1);
            usedY1 = Math.Max(usedY1, c.cellY1);
        }

        internal static void Unfile(Collider2D c)
        {
            if (!c.filed) return;
            for (int x = c.cellX0; x <= c.cellX1; x++)
                for (int y = c.cellY0; y <= c.cellY1; y++)
                    grid[Key(x, y)].Remove(c);
            c.filed = false;
        }

        static void TransformChanged(Transform t)
        {
            if (colliders.Count == 0) return;
            foreach (Collider2D c in t.GetComponentsInChildren<Collider2D>()) c.Changed();
        }

        static void Refile()
        {
            if (moved.Count == 0) return;
            Collider2D[] refile = moved.ToArray();
            moved.Clear();
            foreach (Collider2D c in refile)
                if (c.live)
                {
                    Unfile(c);
                    File(c);
                }
        }

        /// <summary>The enabled colliders filed in the cells that the box from min to max touches,
        /// each once, after refiling the ones that moved.</summary>
        static List<Collider2D> Lookup(Vector2 min, Vector2 max)
        {
            Refile();
            List<Collider2D> found = new List<Collider2D>();
            lookups++;
            int x1 = Math.Min(CellOf(max.x), usedX1), y1 = Math.Min(CellOf(max.y), usedY1);
            for (int x = Math.Max(CellOf(min.x), usedX0); x <= x1; x++)
                for (int y = Math.Max(CellOf(min.y), usedY0); y <= y1; y++)
                {
                    List<Collider2D> cell;
                    if (!grid.TryGetValue(Key(x, y), out cell)) continue;
                    foreach (Collider2D c in cell)
                        if (c.mark != lookups)
                        {
                            c.mark = lookups;
                            found.Add(c);
                        }
                }
            return found;
        }

        // ---- the step ----

        /// <summary>Two colliders, either way round.</summary>
        struct Pair : IEquatable<Pair>
        {
            internal readonly Collider2D a, b;

            internal Pair(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair o)
            {
                return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
            }

            public override bool Equals(object o)
            {
                return o is Pair && Equals((Pair)o);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        static void Forget()
        {
            colliders.Clear();
            bodies.Clear();
            moved.Clear();
            grid.Clear();
            usedX0 = usedY0 = int.MaxValue;
            usedX1 = usedY1 = int.MinValue;
            touching.Clear();
            overlapping.Clear();
        }

        static void Simulate(float dt)
        {
            Dictionary<Collider2D, Rigidbody2D> owners = new Dictionary<Collider2D, Rigidbody2D>();
            List<KeyValuePair<Rigidbody2D, List<Collider2D>>> parts = new List<KeyValuePair<Rigidbody2D, List<Collider2D>>>();
            foreach (Rigidbody2D body in bodies)
            {
                List<Collider2D> own = CollidersOf(body);
                foreach (Collider2D c in own) owners[c] = body;
                parts.Add(new KeyValuePair<Rigidbody2D, List<Collider2D>>(body, own));
            }
            foreach (KeyValuePair<Rigidbody2D, List<Collider2D>> part in parts)
                if (!part.Key.asleep) Move(part.Key, part.Value, owners, dt);
            Report(parts, owners);
        }

        static Rigidbody2D Owner(Dictionary<Collider2D, Rigidbody2D> owners, Collider2D c)
        {
            Rigidbody2D body;
            return owners.TryGetValue(c, out body) ? body : null;
        }

        static void Move(Rigidbody2D body, List<Collider2D> own, Dictionary<Collider2D, Rigidbody2D> owners, float dt)
        {
            bool dynamic = body.bodyType == RigidbodyType2D.Dynamic;
            if (dynamic)
            {
                body.velocity += (gravity * body.gravityScale + body.force / Rigidbody2D.Mass) * dt;
                if (body.torque != 0) body.angularVelocity += body.torque / body.Inertia() * dt * Mathf.Rad2Deg;
            }
            body.force = Vector2.zero;
            body.torque = 0;

            Vector2 delta = body.moveQueued ? body.moveTarget - (Vector2)body.transform.position : body.velocity * dt;
            body.moveQueued = false;
            if (dynamic) delta = Resolve(body, own.FindAll(c => !c.isTrigger), owners, delta);
            if (delta.x != 0 || delta.y != 0) body.transform.position += (Vector3)delta;
            if (body.angularVelocity != 0) body.transform.rotation = body.transform.rotation * Quaternion.Euler(0, 0, body.angularVelocity * dt);
        }

        // Moves along x, then along y, each as far as the solid colliders allow.
        static Vector2 Resolve(Rigidbody2D body, List<Collider2D> solid, Dictionary<Collider2D, Rigidbody2D> owners, Vector2 delta)
        {
            if (solid.Count == 0) return delta;
            Vector2 done = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                Vector2 step = axis == 0 ? new Vector2(delta.x, 0) : new Vector2(0, delta.y);
                if (step.x == 0 && step.y == 0) continue;
                float t = Sweep(body, solid, owners, done, step);
                if (t < 1)
                {
                    Vector2 v = body.velocity;
                    if (axis == 0) v.x = 0;
                    else v.y = 0;
                    body.velocity = v;
                }
                done += step * t;
            }
            return done;
        }

        // The share of step the body's solid shapes (already moved by done) can go before entering a
        // solid collider of another: samples the path finer than the thinnest shape involved, then
        // halves the interval of the first entry.
        static float Sweep(Rigidbody2D body, List<Collider2D> solid, Dictionary<Collider2D, Rigidbody2D> owners, Vector2 done, Vector2 step)
        {
            List<KeyValuePair<Shape2D, Shape2D>> ways = new List<KeyValuePair<Shape2D, Shape2D>>();
            float thinnest = float.MaxValue;
            foreach (Collider2D own in solid)
            {
                Shape2D from = own.WorldShape().Moved(done);
                Shape2D to = from.Moved(step);
                foreach (Collider2D c in Lookup(Lower(from.Min, to.Min), Upper(from.Max, to.Max)))
                {
                    if (c.isTrigger || Owner(owners, c) == body) continue;
                    Shape2D other = c.WorldShape();
                    if (Shape2D.Separation(from, other) < -Margin) continue;
                    ways.Add(new KeyValuePair<Shape2D, Shape2D>(from, other));
                    thinnest = Math.Min(thinnest, Math.Min(from.Thickness, other.Thickness));
                }
            }
            if (ways.Count == 0) return 1;
            int samples = (int)Math.Min(10000, Math.Max(1, Math.Ceiling(step.magnitude / Math.Max(thinnest / 2, 1e-3f))));
            for (int k = 1; k <= samples; k++)
            {
                if (!Blocked(ways, step * ((float)k / samples))) continue;
                float free = (float)(k - 1) / samples, hit = (float)k / samples;
                for (int i = 0; i < 20; i++)
                {
                    float mid = (free + hit) / 2;
                    if (Blocked(ways, step * mid)) hit = mid;
                    else free = mid;
                }
                return free;
            }
            return 1;
        }

        static bool Blocked(List<KeyValuePair<Shape2D, Shape2D>> ways, Vector2 offset)
        {
            foreach (KeyValuePair<Shape2D, Shape2D> w in ways)
                if (Shape2D.Separation(w.Key.Moved(offset), w.Value) < -Margin) return true;
            return false;
        }

        // Finds the contacts and overlaps of the awake bodies after the moves and sends their
        // messages; those between sleeping bodies and others last unreported while both colliders do.
        static void Report(List<KeyValuePair<Rigidbody2D, List<Collider2D>>> parts, Dictionary<Collider2D, Rigidbody2D> owners)
        {
            HashSet<Pair> nowTouching = new HashSet<Pair>(), nowOverlapping = new HashSet<Pair>();
            List<Action> messages = new List<Action>();
            foreach (KeyValuePair<Rigidbody2D, List<Collider2D>> part in parts)
            {
                Rigidbody2D body = part.Key;
                if (body.asleep) continue;
                foreach (Collider2D a in part.Value)
                {
                    Shape2D sa = a.WorldShape();
                    Vector2 skin = new Vector2(Skin, Skin);
                    foreach (Collider2D b in Lookup(sa.Min - skin, sa.Max + skin))
                    {
                        Rigidbody2D other = Owner(owners, b);
                        if (other == body) continue;
                        Pair pair = new Pair(a, b);
                        float separation = Shape2D.Separation(sa, b.WorldShape());
                        if (a.isTrigger || b.isTrigger)
                        {
                            if (separation < 0 && nowOverlapping.Add(pair))
                                Meet(a, b, overlapping.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D", false, sa, messages);
                        }
                        else if (separation < Skin && (body.bodyType == RigidbodyType2D.Dynamic || other != null && other.bodyType == RigidbodyType2D.Dynamic)
                            && nowTouching.Add(pair))
                            Meet(a, b, touching.Contains(pair) ? "OnCollisionStay2D" : "OnCollisionEnter2D", true, sa, messages);
                    }
                }
            }
            KeepSleeping(touching, nowTouching, owners);
            KeepSleeping(overlapping, nowOverlapping, owners);
            foreach (Pair pair in overlapping)
                if (!nowOverlapping.Contains(pair))
                {
                    Collider2D a = pair.a, b = pair.b;
                    messages.Add(() =>
                    {
                        Notify(a, "OnTriggerExit2D", b);
                        Notify(b, "OnTriggerExit2D", a);
                    });
                }
            touching = nowTouching;
            overlapping = nowOverlapping;
            foreach (Action message in messages) message();
        }

        static void KeepSleeping(HashSet<Pair> before, HashSet<Pair> now, Dictionary<Collider2D, Rigidbody2D> owners)
        {
            foreach (Pair pair in before)
            {
                Rigidbody2D a = Owner(owners, pair.a), b = Owner(owners, pair.b);
                if (pair.a.live && pair.b.live && (a == null || a.asleep) && (b == null || b.asleep)) now.Add(pair);
            }
        }

        static void Meet(Collider2D a, Collider2D b, string message, bool collision, Shape2D sa, List<Action> messages)
        {
            if (collision)
            {
                Vector2 point = Shape2D.ContactPoint(sa, b.WorldShape());
                messages.Add(() =>
                {
                    Notify(a, message, new Collision2D(b, point));
                    Notify(b, message, new Collision2D(a, point));
                });
            }
            else
                messages.Add(() =>
                {
                    Notify(a, message, b);
                    Notify(b, message, a);
                });
        }

        // To the collider's object, and to its body's object when that is another.
        static void Notify(Collider2D self, string message, object value)
        {
            GameObject go = self.gameObject;
            EngineHost.SendMessage(go, message, value, true, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D body = self.Body;
            if (body != null && body.gameObject != go)
                EngineHost.SendMessage(body.gameObject, message, value, true, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// Stand-in for Unity's 2D physics step: moves rigidbodies (gravity, forces, stop against solid colliders), applies point effectors and sends the trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Physics2D
	{
		const float Overlapping = -1e-5f;

		// A live collider for this step, with its rigidbody and its shape at the start of the step.
		sealed class Entry { internal Collider2D c; internal Rigidbody2D rb; internal Shape2D s; internal bool moving; }

		static partial void SimulateStep(float dt)
		{
			colliders.RemoveAll(c => c == null);
			bodies.RemoveAll(b => b == null);
			effectors.RemoveAll(e => e == null);
			var live = colliders.FindAll(Live).ConvertAll(c => new Entry { c = c, rb = c.attachedRigidbody, s = c.Shape });
			foreach (var rb in bodies) rb.preVelocity = rb.velocity;
			ApplyEffectors(live);
			foreach (var rb in bodies.ToArray())
				if (rb != null && rb.simulated && rb.m_go.m_scene != null && rb.gameObject.activeInHierarchy) Move(rb, dt, live);
			Contacts(live);
		}

		static void ApplyEffectors(List<Entry> live)
		{
			foreach (var e in effectors)
			{
				if (!e.isActiveAndEnabled || e.forceMagnitude == 0) continue;
				foreach (var area in e.GetComponents<Collider2D>())
				{
					if (!Live(area) || !(area.usedByEffector || area.isTrigger)) continue;
					Shape2D s = area.Shape;
					Vector2 source = e.transform.position;
					var pushed = new HashSet<Rigidbody2D>();
					foreach (var en in live)
					{
						var rb = en.rb;
						if (!Dynamic(rb) || ReferenceEquals(en.c, area) || pushed.Contains(rb) || (e.useColliderMask && (e.colliderMask & (1 << en.c.gameObject.layer)) == 0)) continue;
						if (!en.s.AabbNear(s, 0) || Shape2D.Distance(s, en.s, out _, out _, out _) >= 0) continue;
						pushed.Add(rb);
						Vector2 dir = rb.position - source;
						float dist = dir.magnitude * e.distanceScale, f = e.forceMagnitude + e.forceVariation * (UnityEngine.Random.value * 2 - 1);
						if (e.forceMode == EffectorForceMode2D.InverseLinear) f /= Mathf.Max(dist, 1e-3f);
						else if (e.forceMode == EffectorForceMode2D.InverseSquared) f /= Mathf.Max(dist * dist, 1e-3f);
						rb.AddForce((dir.sqrMagnitude > 1e-10f ? dir.normalized : Vector2.up) * f);
					}
				}
			}
		}

		static void Move(Rigidbody2D rb, float dt, List<Entry> live)
		{
			if (rb.movePosition is Vector2 mp) { rb.position = mp; rb.movePosition = null; }
			if (rb.moveRotation is float mr) { rb.rotation = mr; rb.moveRotation = null; }
			Vector2 v = rb.velocity, f = rb.force;
			float w = rb.angularVelocity, tq = rb.torque, m = Mathf.Max(rb.mass, 1e-4f);
			rb.force = Vector2.zero; rb.torque = 0;
			if (rb.bodyType == RigidbodyType2D.Static || rb.sleeping) return;
			if (rb.bodyType == RigidbodyType2D.Dynamic)
			{
				v = (v + (gravity * rb.gravityScale + f / m) * dt) / (1 + rb.drag * dt);
				// Torque is divided by the body's mass here; Unity's 2D physics divides it by the
				// body's rotational inertia, so the spin a torque gives differs from Unity's.
				w = (w + tq / m * Mathf.Rad2Deg * dt) / (1 + rb.angularDrag * dt);
			}
			var cons = rb.constraints;
			if ((cons & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
			if ((cons & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
			if ((cons & RigidbodyConstraints2D.FreezeRotation) != 0) w = 0;
			rb.angularVelocity = w;
			if (w != 0) rb.rotation += w * dt;
			Vector2 delta = v * dt;
			if (rb.bodyType == RigidbodyType2D.Kinematic || delta.sqrMagnitude == 0) { rb.velocity = v; rb.position += delta; return; }

			// A dynamic body moves one axis at a time and stops where it would enter a solid collider; its shapes are tested shifted.
			var near = new List<(Collider2D mine, Shape2D s, Collider2D other, Shape2D os)>();
			float reach = delta.magnitude + defaultContactOffset;
			foreach (var mine in live)
			{
				if (mine.c.isTrigger || !ReferenceEquals(mine.rb, rb)) continue;
				Shape2D s = mine.c.Shape;
				foreach (var o in live)
				{
					if (o.c.isTrigger || ReferenceEquals(o.rb, rb)) continue;
					Shape2D os = o.rb == null ? o.s : o.c.Shape;
					if (os.AabbNear(s, reach) && !Ignored(mine.c, o.c)) near.Add((mine.c, s, o.c, os));
				}
			}
			Vector2 shift = Vector2.zero;
			float Gap((Collider2D, Shape2D s, Collider2D, Shape2D os) p, Vector2 at) => Shape2D.Distance(p.s.Offset(at), p.os, out _, out _, out _);
			// Push out of what the body already sits in, along the contact normal.
			foreach (var p in near)
			{
				float d = Shape2D.Distance(p.os, p.s.Offset(shift), out _, out _, out Vector2 n);
				if (d >= -1e-3f) continue;
				shift += n * -d;
				float into = Vector2.Dot(v, n);
				if (into < 0) v -= n * into;
			}
			// This stub resolves a move axis by axis, stopping the body at the first solid it
			// would enter and removing its speed into that surface. Unity's solver instead
			// resolves contacts with impulses, so bounciness plays no part here and sliding along
			// slopes or corners can differ from Unity.
			for (int axis = 0; axis < 2; axis++)
			{
				float step = axis == 0 ? delta.x : delta.y;
				if (step == 0) continue;
				Vector2 move = axis == 0 ? new Vector2(step, 0) : new Vector2(0, step);
				var free = new List<(Collider2D mine, Shape2D s, Collider2D other, Shape2D os)>();
				var blocker = default((Collider2D mine, Shape2D s, Collider2D other, Shape2D os));
				foreach (var p in near)
				{
					float d = Shape2D.Distance(p.s.Offset(shift), p.os, out _, out _, out Vector2 n);
					if (d < Overlapping) continue;
					free.Add(p);
					// Already resting against it in the direction of the move: no move on this axis.
					if (d < 2e-4f && Vector2.Dot(n, move) > 0.5f * Mathf.Abs(step)) blocker = p;
				}
				float lo = 0, hi = 1;
				if (blocker.mine == null)
				{
					blocker = free.Find(p => Gap(p, shift + move) < Overlapping);
					if (blocker.mine == null) { shift += move; continue; }
					for (int k = 0; k < 8; k++)
					{
						float mid = (lo + hi) * 0.5f;
						if (free.Exists(p => Gap(p, shift + move * mid) < Overlapping)) hi = mid; else lo = mid;
					}
				}
				shift += move * lo;
				// Stopped: the speed into the surface is lost, and friction takes as much off the other axis.
				float lost = Mathf.Abs(axis == 0 ? v.x : v.y), mu = Mathf.Sqrt(Friction(blocker.mine) * Friction(blocker.other)) * lost;
				if (axis == 0) { v.x = 0; v.y = Mathf.MoveTowards(v.y, 0, mu); }
				else { v.y = 0; v.x = Mathf.MoveTowards(v.x, 0, mu); }
			}
			rb.position += shift;
			rb.velocity = v;
		}

		static float Friction(Collider2D c)
		{
			var mat = c.sharedMaterial;
			if (mat == null) { var rb = c.attachedRigidbody; if (rb != null) mat = rb.sharedMaterial; }
			return mat != null ? mat.friction : 0.4f;
		}

		// Pairs of colliders touching this step: a trigger pair starts when one side has a rigidbody or moved since the last step; a
		// solid pair needs a dynamic body. Enter, Stay and Exit go to both sides.
		static void Contacts(List<Entry> live)
		{
			var items = new List<Entry>();
			var shapesNow = new Dictionary<Collider2D, Shape2D>(ReferenceEqualityComparer.Instance);
			foreach (var en in live)
			{
				if (!Live(en.c)) continue;
				en.s = en.c.Shape;
				if (en.s.Empty) continue;
				// A collider without a rigidbody counts as moving once its bounds change between
				// steps, so two such colliders can raise trigger messages in this stub. In Unity,
				// colliders with no Rigidbody2D on either side never produce contacts.
				en.moving = en.rb != null || (lastShapes.TryGetValue(en.c, out var last) && (last.min != en.s.min || last.max != en.s.max));
				items.Add(en);
				shapesNow[en.c] = en.s;
			}
			items.Sort((x, y) => x.s.min.x.CompareTo(y.s.min.x));
			var now = new Dictionary<(Collider2D, Collider2D), bool>(pairs);
			float off = defaultContactOffset;
			for (int i = 0; i < items.Count; i++)
			{
				var A = items[i];
				for (int j = i + 1; j < items.Count && items[j].s.min.x <= A.s.max.x + off; j++)
				{
					var B = items[j];
					if (B.s.min.y > A.s.max.y + off || A.s.min.y > B.s.max.y + off) continue;
					bool trigger = A.c.isTrigger || B.c.isTrigger;
					if (!trigger && !Dynamic(A.rb) && !Dynamic(B.rb)) continue;
					var key = A.c.GetInstanceID() < B.c.GetInstanceID() ? (A.c, B.c) : (B.c, A.c);
					if (trigger && !A.moving && !B.moving && !contacts.ContainsKey(key)) continue;
					// Colliders of one body never meet: one rigidbody, or (without one) one object and its children.
					if (ReferenceEquals(A.rb, B.rb) && (A.rb != null || A.c.transform.IsChildOf(B.c.transform) || B.c.transform.IsChildOf(A.c.transform))) continue;
					if (Ignored(A.c, B.c) || Shape2D.Distance(A.s, B.s, out _, out _, out _) > off) continue;
					now[key] = trigger;
				}
			}
			var sends = new List<(string msg, (Collider2D, Collider2D) pair, bool trigger)>();
			foreach (var kv in now) sends.Add((contacts.ContainsKey(kv.Key) ? "Stay2D" : "Enter2D", kv.Key, kv.Value));
			foreach (var kv in contacts) if (!now.ContainsKey(kv.Key)) sends.Add(("Exit2D", kv.Key, kv.Value));
			contacts = now;
			lastShapes = shapesNow;
			foreach (var (msg, (a, b), trigger) in sends)
			{
				if (trigger) { Send(a, "OnTrigger" + msg, b); Send(b, "OnTrigger" + msg, a); continue; }
				bool exit = msg == "Exit2D";
				Send(a, "OnCollision" + msg, Collide(a, b, exit));
				Send(b, "OnCollision" + msg, Collide(b, a, exit));
			}
		}

		static Collision2D Collide(Collider2D self, Collider2D other, bool exit)
		{
			Vector2 Vel(Collider2D c) { var rb = c == null ? null : c.attachedRigidbody; return rb != null ? rb.preVelocity : Vector2.zero; }
			var col = new Collision2D { collider = other, otherCollider = self, relativeVelocity = Vel(other) - Vel(self) };
			if (!exit && self != null && other != null)
			{
				Shape2D.Distance(self.Shape, other.Shape, out Vector2 pa, out Vector2 pb, out Vector2 n);
				col.points = new[] { new ContactPoint2D { point = (pa + pb) * 0.5f, normal = -n, relativeVelocity = col.relativeVelocity, collider = other, otherCollider = self } };
			}
			return col;
		}

		// A message goes to the collider's object and to its rigidbody's object, when alive and active.
		static void Send(Collider2D self, string message, object arg)
		{
			if (self == null) return;
			var go = self.gameObject;
			var rb = self.attachedRigidbody;
			var rbGo = rb != null ? rb.gameObject : null;
			foreach (var target in ReferenceEquals(rbGo, go) || rbGo == null ? new[] { go } : new[] { go, rbGo })
			{
				if (target == null || !target.activeInHierarchy) continue;
				try { target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver); }
				catch (Exception ex) { Debug.LogException(ex); }
			}
		}
	}
}

// A stand-in for the Unity engine: a perspective camera looking along its local +z (screen
// origin at the bottom-left), rays, and raycasts against sphere colliders.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Transform transform;
		public float distance;
	}

	public class SphereCollider : Component
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go ? go.GetComponent<Camera>() : null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Ray ScreenPointToRay(Vector3 point)
		{
			float nx = 2f * point.x / Screen.width - 1f;
			float ny = 2f * point.y / Screen.height - 1f;
			Vector3 local = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1f);
			// In this stub the ray starts at the camera's position; Unity starts it on the near
			// clip plane.
			return new Ray(transform.position, transform.rotation * local);
		}

		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
			return new Vector3(
				(local.x / (local.z * TanHalf * Aspect) + 1f) / 2f * Screen.width,
				(local.y / (local.z * TanHalf) + 1f) / 2f * Screen.height,
				local.z);
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (Component c in Player.SceneComponents())
			{
				// Only sphere colliders can be hit in this stub, while Unity's raycast tests every
				// collider type.
				if (!(c is SphereCollider sphere) || c.gameObject.layer == 2) continue;
				Vector3 center = c.transform.position + c.transform.rotation * sphere.center;
				Vector3 toCenter = center - ray.origin;
				float along = Vector3.Dot(toCenter, ray.direction);
				float off2 = Vector3.Dot(toCenter, toCenter) - along * along;
				float r2 = sphere.radius * sphere.radius;
				if (off2 > r2) continue;
				float distance = along - (float)Math.Sqrt(r2 - off2);
				if (distance < 0 || distance >= hit.distance) continue;
				hit = new RaycastHit { transform = c.transform, distance = distance };
			}
			return hit.transform != null;
		}
	}
}

/*
 * Moves a decorative creature sideways at one world unit per second along a sine or cosine wave,
 * and deactivates it once it leaves the x range from -1 to 61 so the spawner can reuse it. For
 * creatures flagged isBird, 10 seconds on screen while the player's y is above 0 adds one point to
 * the LOOK_FOR_BIRD achievement.
 */
using UnityEngine;

public class GameBird : MonoBehaviour
{
		public float yOfsset;
		public bool negativeMove;
		public bool cosMove;
		public SpriteRenderer SpriteRenderer;
		private Transform _transform;
		public Animator animator;
		public bool isBird;

		private bool visible;
		private float timeOfVisible;
		
		void Awake()
		{
				_transform = this.transform;
		}
		
		public void Update()
		{
			// x changes by +1 per second when negativeMove is set and by -1 otherwise. y is 0.5
			// times the cosine or sine of πx/8, plus yOfsset, which gives a period of 16 units.
			// For example, at x = 4 the sine path gives y = 0.5 + yOfsset.
			_transform.position = new Vector2(_transform.position.x + Time.deltaTime * ((negativeMove) ? 1 : -1), cosMove ? GetCosPos(_transform.position.x) : GetSinPos(_transform.position.y));

			if (_transform.position.x < -1f || _transform.position.x > 61f)
			{
				gameObject.SetActive(false);
			}

			if (visible)
			{
				// Time counts only while the player is above y = 0. The timer resets after each
				// award, so another 10 seconds gives another point.
				if (Singleton<PlayerController>.Instance.transform.position.y > 0f)
				{
					timeOfVisible += Time.deltaTime;
					if (timeOfVisible > 10f)
					{
						AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.LOOK_FOR_BIRD,1f);
						visible = false;
						timeOfVisible = 0f;
					}
				}
			}
		}

		private float GetCosPos(float y)
		{
				return Mathf.Cos(_transform.position.x / 8f * Mathf.PI) / 2 + yOfsset;
		}

		private float GetSinPos(float y)
		{
				return Mathf.Sin(_transform.position.x / 8f * Mathf.PI) / 2 + yOfsset;
		}

		public void OnBecameVisible()
		{
			if (!isBird)
				return;
			
			visible = true;
			timeOfVisible = 0f;
		}

		public void OnBecameInvisible()
		{
			if(!isBird)
				return;
			visible = false;
			timeOfVisible = 0f;
		}
}

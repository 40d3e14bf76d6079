/*
 * Snaps a horizontal ScrollRect so that one child of scrollParent lines up, either after a drag or
 * on request. Dragging stops any running snap. Releasing starts a coroutine that eases
 * horizontalNormalizedPosition to the nearest child over a time set by distance and speed, then
 * raises onScrollFinish with the child index. OnScroll is also called on each eased step. It
 * starts a nearest snap once the content has slowed below 300, as long as no drag or snap is in
 * progress.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HorizontalScrollSnap : UIBehaviour, IEndDragHandler, IBeginDragHandler, IEventSystemHandler
{
	/// <summary>
	/// Цель снапа вычисляется по ближайшему элементу
	/// </summary>
	private const int NEAREST = -50;

	public ScrollRect scrollRect;
	public RectTransform scrollParent;
	public float speed;
	private int count;
	private bool isDragging;
	private int target;
	/// <summary>
	/// True from the start of SnapRect until it finishes; OnScroll checks it so that a snap never
	/// triggers another.
	/// </summary>
	public bool isSnapping;
	public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	private Vector2 preVelocity;

	public event Action<int> onScrollFinish;
	public event Action onScrollBegin;

	public void ResetScroll()
	{
		StopAllCoroutines();
		StartCoroutine(SnapRect(0));
		// StartCoroutine runs SnapRect up to its first yield, so isSnapping is already true here
		// and OnScroll starts no second snap.
		OnScroll();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		isDragging = true;
		StopAllCoroutines();
		if (onScrollBegin != null)
		{
			onScrollBegin();
		}
		// StopAllCoroutines ended any snap before its final step, so the flag is cleared here
		// instead.
		isSnapping = false;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		isDragging = false;
		StartCoroutine(SnapRect(NEAREST));
	}

	public void ScrollTo(int target)
	{
		StopAllCoroutines();
		StartCoroutine(SnapRect(target));
	}

	/// <summary>
	/// Unlike ScrollTo, this does not stop a snap that is already running.
	/// </summary>
	public void StartSnap(int target = NEAREST)
	{
		StartCoroutine(SnapRect(target));
	}

	public IEnumerator SnapRect(int target = NEAREST)
	{
		// An index one step past either end (-1 or childCount) is pulled back to the first or last
		// child.
		if (target == -1)
		{
			target = 0;
		}
		if (target == scrollParent.childCount)
		{
			target = scrollParent.childCount - 1;
		}

		isSnapping = true;

		if (scrollRect == null)
		{
			throw new Exception("Scroll Rect can not be null");
		}

		float startNormal = scrollRect.horizontalNormalizedPosition;
		// Children sit at even normalized steps; with 5 children the step is 0.25, so a start of
		// 0.6 rounds 2.4 to index 2 and ends at 0.5.
		float delta = 1f / (scrollParent.childCount - 1);
		if (target == NEAREST)
		{
			target = Mathf.RoundToInt(startNormal / delta);
		}
		float endNormal = delta * target;
		// Duration is distance divided by speed, so a distance of 0.1 at speed 2 takes 0.05
		// seconds.
		float duration = Mathf.Abs((endNormal - startNormal) / speed);

		float timer = 0f;
		while (timer < 1f)
		{
			// Uses unscaled time, so snapping runs even when timeScale is zero. A zero duration
			// together with a zero frame time yields NaN, and the check below then skips the
			// position write.
			timer = Mathf.Min(1f, timer + Time.unscaledDeltaTime / duration);
			if (!float.IsNaN(timer))
			{
				scrollRect.horizontalNormalizedPosition = Mathf.Lerp(startNormal, endNormal, curve.Evaluate(timer));
				OnScroll();
			}
			yield return new WaitForEndOfFrame();
		}

		if (onScrollFinish != null)
		{
			onScrollFinish(target);
		}
		isSnapping = false;
	}

	public void OnScroll()
	{
		if (!isDragging && Vector2.Distance(scrollRect.velocity, Vector2.zero) < 300f && !isSnapping)
		{
			StartCoroutine(SnapRect(NEAREST));
		}
		preVelocity = scrollRect.velocity;
	}
}

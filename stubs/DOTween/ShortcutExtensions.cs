// Stands in for the DOTween library: the DO* shortcuts on Unity types that start a tween, and DOKill/DOPause by target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// DOTween's DOMove also takes an optional snapping flag; this stub has none.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 from = target.position;
				return t => target.position = Vector3.Lerp(from, endValue, t);
			});
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 from = target.localPosition;
				return t => target.localPosition = Vector3.Lerp(from, endValue, t);
			});
		}

		/// <summary>Tweens the alpha of the Graphic's colour.</summary>
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float from = target.color.a;
				return t =>
				{
					Color c = target.color;
					c.a = Mathf.Lerp(from, endValue, t);
					target.color = c;
				};
			});
		}

		/// <summary>Tweens the material's main colour.</summary>
		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				Color from = target.color;
				return t => target.color = Color.Lerp(from, endValue, t);
			});
		}

		/// <summary>Tweens a float property of the material.</summary>
		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float from = target.GetFloat(property);
				return t => target.SetFloat(property, Mathf.Lerp(from, endValue, t));
			});
		}

		/// <summary>Tweens the line's start and end colours from the given pair to the end pair.</summary>
		public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
		{
			return new Tweener(target, duration, () => t =>
			{
				target.startColor = Color.Lerp(startValue.ca, endValue.ca, t);
				target.endColor = Color.Lerp(startValue.cb, endValue.cb, t);
			});
		}

		/// <summary>
		/// DOTween's DOValue also takes an optional snapping flag; this stub has none.
		/// </summary>
		public static Tweener DOValue(this Slider target, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float from = target.value;
				return t => target.value = Mathf.Lerp(from, endValue, t);
			});
		}

		/// <summary>Kills the tweens whose target is this component (completing them first if asked); returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			int count = 0;
			foreach (Tweener t in DOTween.WithTarget(target))
			{
				t.Kill(complete);
				count++;
			}
			return count;
		}

		/// <summary>Pauses the tweens whose target is this component; returns how many.</summary>
		public static int DOPause(this Component target)
		{
			int count = 0;
			foreach (Tweener t in DOTween.WithTarget(target))
			{
				if (t.IsPlaying())
				{
					t.Pause();
					count++;
				}
			}
			return count;
		}
	}
}

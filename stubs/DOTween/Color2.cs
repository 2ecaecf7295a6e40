// Stands in for the DOTween library: Color2, the pair of colours of a LineRenderer (start and end).
using UnityEngine;

namespace DG.Tweening
{
	public struct Color2
	{
		public Color ca;

		public Color cb;

		public Color2(Color ca, Color cb)
		{
			this.ca = ca;
			this.cb = cb;
		}
	}
}

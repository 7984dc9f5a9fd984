/*
 * Outline that adds shadow copies of the vertices at evenly spaced angles around a circle scaled
 * by effectDistance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.Utils
{
	public class OutlineEx : Outline
	{
		[Range (0, 1)]
		public float Quality = 0.25f;

		public override void ModifyVertices (List<UIVertex> verts)
		{
			if (!this.IsActive () || this.Quality <= 0
			                      || this.Quality > 1) {
				return;
			}

			int  start = 0;
			int	 end   = verts.Count;
			// Step is 360/(16*Quality): 0.25 gives four passes at 90°, and 1 gives sixteen at
			// 22.5°.
			for (float i = 0; i < 360f; i += 360f / (16f * this.Quality)) {
				start = i == 0 ? 0 : end;
				end   = verts.Count;

				this.ApplyShadow (verts, this.effectColor, start, verts.Count,
				                  this.effectDistance.x * Mathf.Cos (i * Mathf.Deg2Rad),
				                  this.effectDistance.y * Mathf.Sin (i * Mathf.Deg2Rad));
			}
		}
	}
}

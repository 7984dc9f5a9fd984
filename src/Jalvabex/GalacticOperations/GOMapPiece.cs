/*
 * Shows a map piece and then the object standing on it, casting MapObject to GOAlly, GOEnemy,
 * GOItem or GOBoss according to its MapObjectParamsData. A piece that is already visible is left
 * untouched. The cast must match the tag, or an InvalidCastException is thrown.
 */
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
	public class GOMapPiece : MapPiece<GOManager> {				
		 

		public override void Initialize (GOManager mapManager, int x, int y, PieceType pieceType, Transform parent)
		{
			base.Initialize (mapManager, x, y, pieceType, parent);	

		}


		public override void Show ()
		{
			if (IsVisible)
				return;

			base.Show ();
			if (MapObject != null) {
				switch (MapObject.MapObjectParamsData) {
				case MapObj<GOManager>.MapObjectParams.Ally:
					((GOAlly)MapObject).Show ();
					break;
				case MapObj<GOManager>.MapObjectParams.Enemy:
					((GOEnemy)MapObject).Show ();
					break;
				case MapObj<GOManager>.MapObjectParams.Item:
					((GOItem)MapObject).Show ();
					break;
				case MapObj<GOManager>.MapObjectParams.Boss:
					((GOBoss)MapObject).Show ();
					break;
				}
			}
		}
		 
	}
}

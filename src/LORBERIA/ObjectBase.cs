/*
 * Component base whose Description logs type, object name, message and stack trace, only in debug
 * builds.
 */
using System;
using UnityEngine;

namespace LORBERIA
{
	// Base Object
	public class ObjectBase : MonoBehaviour
	{
		protected virtual void Description( object tMsg ){
			if (Debug.isDebugBuild == false) {
				return;
			}
			Debug.Log( this.GetType().Name + "(" + this.gameObject.name + ") : " + tMsg + "\n\nStackTrace=\n" + System.Environment.StackTrace );
		}
	}
}

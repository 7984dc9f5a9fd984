/*
 * A plain base class whose Description logs the type name, message and stack trace in debug builds
 * only.
 */
using System;
using UnityEngine;

namespace LORBERIA
{
	public class SystemBase
	{
		protected virtual void Description( object tMsg ){
			if (Debug.isDebugBuild == false) {
				return;
			}
			Debug.Log( this.GetType().Name + " : " + tMsg + "\n\nStackTrace=\n" + System.Environment.StackTrace );
		}
	}
}

/*
 * Keeps one registered manager per type. A copy created while a live one is registered destroys
 * itself in Awake and skips base OnDestroy, so the registration survives.
 */
using Jalvabex.Apps;
using UnityEngine;

namespace Jalvabex.Controllers
{
	public class ControllerDeploymentAssetBundleManager : ControllerDeploymentAssetBundleManagerBase<ControllerDeploymentAssetBundleManager>
	{
		protected override void Awake()
		{
			if (!isManager)
			{
				Destroy(this);
				return;
			}
			base.Awake();
		}

		protected override void OnDestroy()
		{
			if (!isManager)
			{
				return;
			}
			base.OnDestroy();
		}
	}
}

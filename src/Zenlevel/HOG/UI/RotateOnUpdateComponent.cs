/*
 * Spins its transform each frame by speed, in degrees per second around each axis. It uses
 * unscaled time by default, so it keeps turning while the time scale is zero.
 */
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	public class RotateOnUpdateComponent : MonoBehaviour
	{
		[SerializeField]
		private Vector3 speed;

		[SerializeField]
		private bool useUnscaledTime = true;
		
		[SerializeField]
		private bool isActive = true;

		public bool IsActive
		{
			get{return isActive;}
			set
			{
				isActive = value;
			}
		}

		public Vector3 Speed
		{
			get
			{
				return speed;
			}
			
			set
			{
				speed = value;
			}
		}
		private void Update()
		{
			if(useUnscaledTime)
			{
				transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + speed * Time.unscaledDeltaTime);
			}
			else
			{
				transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + speed * Time.deltaTime);
			}
		}
	}
}

using System;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// This class lists the permissions for this character, whether or not it can run, jump, shoot, etc
	/// </summary>
	[Serializable]
	public class CharacterBehaviorPermissions
	{
		/// <summary>
		/// Every ability starts enabled until its flag is cleared.
		/// </summary>
		public bool RunEnabled = true;
		public bool DashEnabled = true;
		public bool JetpackEnabled = true;
		public bool JumpEnabled = true;
	    public bool CrouchEnabled = true;
		public bool ShootEnabled = true;
		public bool WallJumpEnabled = true;
		public bool WallClingingEnabled = true;
		/// <summary>
		/// CharacterMelee reads this before starting, charging or releasing an attack.
		/// </summary>
		public bool MeleeAttackEnabled = true;
		public bool DanglingEnabled = true;
	}
}

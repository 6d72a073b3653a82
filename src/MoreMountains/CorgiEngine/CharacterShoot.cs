using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Add this component to a Character and it'll be able to handle weapons
	/// 
	/// In addition to proper Character setup, you'll need to :
	///
	/// - REQUIRES a CorgiController !
	/// - link it to a weapon that will be instantiated on start (optional)
	/// - change weapons by calling the ChangeWeapon method
	/// </summary>
	public class CharacterShoot : MonoBehaviour
	{
		/// whether or not the character can shoot to 8 directions or if it's locked horizontal or vertical
		public bool EightDirectionShooting = true;
		/// whether or not the character can shoot to 45 degrees or 90degrees angles
		public bool StrictEightDirectionShooting = true;
		/// The weapon the character should start with (optional)
		public Weapon InitialWeapon ;

		public Projectile simple ;
		public Projectile special ;
		public Projectile running ;
		[Space (5)]
		[Range (0, 5)]
		[Header ("combo")]
		public int shootBeforeSpecial = 2 ;
		[Tooltip ("délais supplémentaire ajouté au cooldown de fire rate pour valider un combo")]
		public float timerMaxForCombo = 0.5f ;
		public Transform WeaponAttachment ;
		public Transform WeaponAttachementClimbing ;

		protected Weapon _weapon;
		protected float _fireTimer = 0f;
		protected float _horizontalMove = 0f;
		private int comboProgress = 0 ;
		private bool isRunning = false ;
		private bool isJumping = false ;
		private bool shootSaved = false ;
		protected CharacterBehavior _characterBehavior ;
		protected CorgiController _controller ;

		/// <summary>
		/// On start we get our components and equip the initial weapon
		/// </summary>
		protected virtual void Start()
		{
			_characterBehavior = GetComponent<CharacterBehavior>();
			_controller = GetComponent<CorgiController>();
			if(WeaponAttachment == null)
			{
				WeaponAttachment = this.transform;
			}
			ChangeWeapon (InitialWeapon);
		}

		private void Update () {
			_fireTimer+= Time.deltaTime;

			// Once the window passes, this runs every frame and keeps clearing the flags and
			// comboProgress until the next Shoot resets the timer.
			if(_weapon != null && _fireTimer > _weapon.FireRate + timerMaxForCombo){
				_characterBehavior.BehaviorState.StopCombo = true ;
				this.endFiring ();
			}
				
			// The combo reset above runs first, so a buffered shot fired late sees comboProgress
			// already reset to 0.
			if(shootSaved && _weapon != null && _fireTimer > _weapon.FireRate){
				Shoot ();
				shootSaved = false ;
			}
		}
			
		public void Reset()
		{
		}
		public virtual void ShootOnce()
		{
			ShootStart ();
		}
		/// <summary>
		/// If we're allowed to, and if we have a weapon equipped, we tell the weapon to start
		/// </summary>
		public virtual void ShootStart()
		{
			if ((!_characterBehavior.Permissions.ShootEnabled) || _characterBehavior.BehaviorState.IsDead || _weapon == null)
				return;

			if (!_characterBehavior.BehaviorState.CanShoot) {
				_characterBehavior.BehaviorState.FiringDirection = 3;
				return;
			}
				
			if (!_characterBehavior.BehaviorState.CanMoveFreely) {
				return;
			}
			// Running uses its own cooldown whatever the combo step. Otherwise the first ground
			// shot waits for cooldownAfterCombo and later steps wait for FireRate. A press that
			// arrives too early is kept only at comboProgress 1; at step 2 it is dropped.
			if ((_fireTimer > _weapon.FireRate && comboProgress != 0 )
			|| (_fireTimer > _weapon.cooldownAfterCombo && comboProgress == 0 )
			||(_fireTimer > _weapon.cooldownAfterRunningShoot && isRunning)) {
				Shoot ();
			} else if (_fireTimer <= _weapon.FireRate && comboProgress == 1) {
				shootSaved = true ;
			}
		}

		/// <summary>
		/// Only picks animation flags and remembers running or jumping. The projectile and the
		/// combo counter are handled in CreateProjectile, which uses isRunning and isJumping from
		/// this call even if the state has changed since.
		/// </summary>
		private void Shoot(){
			
			if(_characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.Climbing){
				isRunning = false ;
				isJumping = false;
				_characterBehavior.animator.SetTrigger ("wallShoot");
				_characterBehavior.BehaviorState.StopCombo = true;
			}else if(_characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.Jumping ||
				_characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.WallJump){
				isRunning = false ;
				isJumping = true;

				_characterBehavior.BehaviorState.Firing=false ;
				_characterBehavior.BehaviorState.Combo2 = true ;
				_characterBehavior.BehaviorState.Combo3= false ;
				_characterBehavior.BehaviorState.StopCombo = true;
			}else if(_characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.Running){
				isRunning = true ;
				isJumping = false ;
				
				_characterBehavior.BehaviorState.Firing=true ;
				_characterBehavior.BehaviorState.Combo2= false ;
				_characterBehavior.BehaviorState.Combo3= false ;
				_characterBehavior.BehaviorState.StopCombo = true;
			}else {
				isRunning = false ;
				isJumping = false;

				// Flags are set only for steps 0 to 2. A higher shootBeforeSpecial leaves the
				// previous flags in place.
				if(comboProgress == 0){
					
					_characterBehavior.BehaviorState.Firing=true ;
					_characterBehavior.BehaviorState.Combo2= false ;
					_characterBehavior.BehaviorState.Combo3= false ;
				}
				else if(comboProgress == 1){
					_characterBehavior.BehaviorState.Firing=false ;
					_characterBehavior.BehaviorState.Combo2= true ;
					_characterBehavior.BehaviorState.Combo3= false ;
				}else if(comboProgress == 2){
					_characterBehavior.BehaviorState.Firing=false ;
					_characterBehavior.BehaviorState.Combo2= false ;
					_characterBehavior.BehaviorState.Combo3= true ;
				}
			}
			_characterBehavior.BehaviorState.FiringStop = false;
			// Restarts both the fire-rate cooldown and the combo window.
			this._fireTimer = 0;
		}
		/// <summary>
		/// If we're allowed to, and if we have a weapon equipped, we tell the weapon to stop
		/// </summary>
		public virtual void ShootStop()
		{
			if (!_characterBehavior.Permissions.ShootEnabled)
				return;

			if (!_characterBehavior.BehaviorState.CanShoot) {
				_characterBehavior.BehaviorState.FiringDirection = 3;
				return;
			}

			_characterBehavior.BehaviorState.FiringDirection = 3;
			if (_weapon == null) { return; }
			// Emission is a module wrapper, so setting enabled on the copy still changes the
			// particle system. GunFlames and GunShells are not null-checked here, unlike in Flip.
			var flamesEmission = _weapon.GunFlames.emission;
			flamesEmission.enabled = false;

			var shellsEmission = _weapon.GunShells.emission;
			shellsEmission.enabled = false;
		}

		/// <summary>
		/// Changes the character's weapon.
		/// </summary>
		/// <param name="newWeapon">New weapon.</param>
		public virtual void ChangeWeapon(Weapon newWeapon)
		{
			// if we already had a weapon, we make it stop shooting
			if (_weapon!=null) { ShootStop(); Destroy(_weapon.gameObject); _weapon = null; }
			if (newWeapon == null) { return; }

			// we set the various weapon properties, we instantiate it and parent it
			_weapon = Instantiate(newWeapon, WeaponAttachment .transform.position, WeaponAttachment .transform.rotation);
			// The weapon is placed at the attachment but parented to the character itself, so it
			// follows the character rather than the attachment.
			_weapon.transform.parent=transform;
			_weapon.SetGunFlamesEmission (false);
			_weapon.SetGunShellsEmission (false);
		}

		/// <summary>
		/// Instantiates the projectile, gives it a speed, and sets its angle from the character's facing direction
		/// </summary>
		public void FireProjectile()
		{
			if (_weapon == null || _weapon.ProjectileFireLocation==null) { return; }

			float horizontalShoot=0;
			_characterBehavior.BehaviorState.Firing=false ;
			_characterBehavior.BehaviorState.Combo2= false ;
			_characterBehavior.BehaviorState.Combo3= false ;
			this.GetShootDirection (ref horizontalShoot);

			bool isFacingRight = (transform.localScale.x>0);
				// Facing is inverted while climbing, so the shot leaves on the other side from the
				// sprite scale.
				if(GetComponent<CharacterBehavior>().GetCurrentState() == CharacterStates.MovementStates.Climbing){
					isFacingRight = !isFacingRight;
				}

				float inputShootAngle = 0;
				// horizontalShoot is always 0 here, so the angle is 90 facing right and -90 facing
				// left.
				if (Mathf.Abs(horizontalShoot)<0.1f) { inputShootAngle = isFacingRight ? 90f : -90f; } else { inputShootAngle = Mathf.Atan2(horizontalShoot, 0)*Mathf.Rad2Deg; }

				// we set the shooting direction for our animation system
				SetShootingAnimation (horizontalShoot,0);

				float characterRotation = gameObject.transform.rotation.eulerAngles.z;

				SetGunRotation (isFacingRight, 0, inputShootAngle, characterRotation);
				CreateProjectile (inputShootAngle, characterRotation);
		}


		private void GetShootDirection(ref float HorizontalShoot){
			HorizontalShoot = Mathf.Round (HorizontalShoot);
		}

		private void SetGunRotation(bool isFacingRight, float VerticalShoot, float inputShootAngle, float characterRotation) {

			float rfactor = (isFacingRight) ? 1 : -1;
			float yFactor = ((!isFacingRight) && (VerticalShoot>0.1f || VerticalShoot<-0.1f)) ? -90f : 90f;
				// For a character rotation of 0 this gives z = 0 both ways: -90*1+90 facing right,
				// and -(-90)*(-1)+90 facing left.
				_weapon.GunRotationCenter.transform.rotation = Quaternion.Euler(new Vector3(0,0, -inputShootAngle*rfactor+yFactor+ characterRotation));
		}
			
		private void SetShootingAnimation(float HorizontalShoot, float VerticalShoot) {

			// we check in which direction the gun is pointing
			if (Mathf.Abs(HorizontalShoot) < .1f && VerticalShoot > .1f) { _characterBehavior.BehaviorState.FiringDirection = 1; }
			if (Mathf.Abs(HorizontalShoot) > .1f && VerticalShoot > .1f) { _characterBehavior.BehaviorState.FiringDirection = 2; }
			if (Mathf.Abs(HorizontalShoot) > .1f && VerticalShoot < -.1f) { _characterBehavior.BehaviorState.FiringDirection = 4; }
			if (Mathf.Abs(HorizontalShoot) < .1f && VerticalShoot < -.1f) { _characterBehavior.BehaviorState.FiringDirection = 5; }
			// With no vertical input this always ends at 3, which is also the value ShootStart and
			// ShootStop write.
			if (Mathf.Abs(VerticalShoot) < .1f) { _characterBehavior.BehaviorState.FiringDirection = 3; }
		}

		/// <summary>
		/// Creates a bullet.
		/// </summary>
		/// <param name="inputShootAngle">Input shoot angle.</param>
		private void CreateProjectile(float inputShootAngle, float characterRotation)
		{
			if(_weapon.FireRate + timerMaxForCombo < _fireTimer){
			comboProgress = 0 ;
			_characterBehavior.BehaviorState.StopCombo = true;
			}

			//play gun sound
			FXPlayGunSound();

			Projectile projectilePrefab;

			// Running takes priority over the special shot and always restarts the combo.
			if(_characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.Running ||
				isRunning){
				projectilePrefab = running ;
				comboProgress = 0 ;
			}else if (comboProgress == shootBeforeSpecial) {
				projectilePrefab = special;
				comboProgress = 0;
				_characterBehavior.BehaviorState.StopCombo = true;
			} else if (_characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.Jumping
				|| _characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.WallJump
				|| isJumping) {
				comboProgress = 0;
				projectilePrefab = running;
				_characterBehavior.BehaviorState.StopCombo = true;
			} else {
				_characterBehavior.BehaviorState.StopCombo = false ;
				comboProgress++;
				projectilePrefab = simple;
			}
			Vector3 positionAttachement = WeaponAttachment .position;
			if(_characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.Climbing){
				// Unlike WeaponAttachment, this has no fallback set in Start.
				positionAttachement = WeaponAttachementClimbing .position;
			}

			Projectile projectile = Instantiate (projectilePrefab, positionAttachement, new Quaternion ());
			// Rotating up by -inputShootAngle gives the travel direction. For 90 and a character
			// rotation of 0 it points along +x; for -90 it points along -x.
			Vector3 shootRotation = Quaternion.Euler (0f, 0f, -inputShootAngle + characterRotation) * Vector2.up;
			projectile.Initialize (_controller.boxCollider.gameObject, shootRotation, _controller.Speed);
		}

		/// <summary>
		/// Sets the horizontal move value.
		/// </summary>
		/// <param name="value">Horizontal move value : -1 is left, 1 is right.</param>
		public virtual void SetHorizontalMove(float value)
		{
			_horizontalMove=value;
		}


		/// <summary>
		/// Flips the weapon.
		/// </summary>
		public virtual void Flip()
		{
			if (_weapon == null) { return; }
			// this will make our weapon flip horizontally
			if (_weapon.GunShells != null)
				_weapon.GunShells.transform.eulerAngles = new Vector3(_weapon.GunShells.transform.eulerAngles.x, _weapon.GunShells.transform.eulerAngles.y + 180, _weapon.GunShells.transform.eulerAngles.z);
			if (_weapon.GunFlames != null)
				_weapon.GunFlames.transform.eulerAngles = new Vector3(_weapon.GunFlames.transform.eulerAngles.x, _weapon.GunFlames.transform.eulerAngles.y + 180, _weapon.GunFlames.transform.eulerAngles.z);
		}

		public void endFiring(){
			_characterBehavior.BehaviorState.FiringStop = true ;
			_characterBehavior.BehaviorState.Firing = false;
			_characterBehavior.BehaviorState.Combo2= false ;
			_characterBehavior.BehaviorState.Combo3= false ;
			comboProgress = 0;
		}

		/// <summary>
		/// Plays a sound via the SoundManager
		/// </summary>
		protected virtual void FXPlayGunSound()
		{
			// GunShootSfx gates every clip, including the second and super clips.
			if (_weapon.GunShootSfx != null)
			{
				if (_characterBehavior.GetActualState().Identifier == CharacterStates.MovementStates.Running) {
					Renvevo.Singleton<SoundManager>.Instance.PlaySound(_weapon.GunShootSfxSuper, transform.position, false);
				} else {
					switch (comboProgress) {
					case 0:
						Renvevo.Singleton<SoundManager>.Instance.PlaySound (_weapon.GunShootSfx, transform.position, false);
						break;
					case 1:
						Renvevo.Singleton<SoundManager>.Instance.PlaySound (_weapon.GunShootSfx2, transform.position, false);
						break;
					case 2:
						Renvevo.Singleton<SoundManager>.Instance.PlaySound (_weapon.GunShootSfxSuper, transform.position, false);
						break;
					default:
						break;
					}
				}
			}
		}
	}
}

using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The hit zone CharacterMelee switches on during an attack: it damages what it touches,
	/// except its own character, by Damage times DamageModifier.
	/// </summary>
	public class MeleeWeapon : MonoBehaviour
	{
		public int Damage = 1;
		/// Set by CharacterMelee for charged attacks, back to 1 after each attack.
		public float DamageModifier = 1f;

		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			CanTakeDamage target = collider.GetComponentInParent<CanTakeDamage>();
			if (target == null || target == (object)GetComponentInParent<CanTakeDamage>())
			{
				return;
			}
			target.TakeDamage(Mathf.RoundToInt(Damage * DamageModifier), gameObject);
		}
	}
}

// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of UI components.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public abstract class BaseRaycaster : UIBehaviour { }
}

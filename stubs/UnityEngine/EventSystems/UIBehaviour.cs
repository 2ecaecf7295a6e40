// Part of the plain stand-in of the Unity engine: UIBehaviour, the base of the UI components.
namespace UnityEngine.EventSystems
{
	// The frame loop finds these messages by name; the UI classes and the game's override them.
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}

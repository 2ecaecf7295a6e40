using JBehaviorTree.CommonData;

namespace JBehaviorTree.Components
{
	/// <summary>
	/// A node of a behaviour tree. The action and condition functions get the component they run in,
	/// so that they can read its node data (name and parameters).
	/// </summary>
	public abstract class BehaviorComponent
	{
		protected BehaviorReturnCode m_ReturnCode = BehaviorReturnCode.Failure;
		private IOData.Node m_Data;

		public BehaviorReturnCode ReturnCode
		{
			get { return m_ReturnCode; }
		}

		/// <summary>
		/// The node this component was built from.
		/// </summary>
		public IOData.Node Data
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		public abstract BehaviorReturnCode Behave();
	}
}

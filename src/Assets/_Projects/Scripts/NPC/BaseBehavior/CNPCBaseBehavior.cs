
/*
 * Runs a per-tick state machine that NPC behaviors derive from: a new behavior starts in Init, the
 * base OnInit moves it to Update, OnUpdate then runs on every tick until something changes the
 * state, and UnLoad leads through OnUnLoad to End, where IsComplete turns true and Update does
 * nothing. The owner calls Update each step and drops the behavior once it is complete.
 */
namespace MOBA.NPC
{
    public class CNPCBaseBehavior
    {
        #region INTERFACE
        protected CNPCBaseBehavior(CCharacter charEntity)
        {
            State = BehaviorState.Init;
            this.charEntity = charEntity;
        }
        #endregion

        #region PROPERTIES
        public BehaviorState State { get; set; }
        public CCharacter charEntity { get; set; }

        #endregion

        #region METHODS
        public bool IsComplete()
        {
            return State == BehaviorState.End;
        }
        public virtual void Update(float dt)
        {
            switch (State)
            {
                case BehaviorState.Init:
                    OnInit();
                    break;
                case BehaviorState.Update:
                    OnUpdate(dt);
                    break;
                case BehaviorState.UnLoad:
                    OnUnLoad();
                    break;
            }
        }

        protected void ChangeState(BehaviorState state)
        {
            State = state;
        }
        public override string ToString()
        {
            return State.ToString();
        }
        /// <summary>
        /// An override must still leave Init, by calling this base or ChangeState, or OnInit runs
        /// again on every tick.
        /// </summary>
        public virtual void OnInit()
        {
            ChangeState(BehaviorState.Update);
        }
        public virtual void OnUpdate(float dt) { }
        public virtual void OnUnLoad() { ChangeState(BehaviorState.End); }
        #endregion

        #region TYPE DEFINITIONS
        public enum BehaviorState { Init, Update, UnLoad, End }
        #endregion
    }
}

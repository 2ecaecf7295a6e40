/// <summary>
/// Holds the settings for one animation state: a state name, a clip name, a length, and three lists
/// of function names, normalized times and extra arguments. The three list getters create an empty
/// list on first read, so callers can add to them without a null check. Nothing here ties the
/// lengths of the three lists together; keeping them matched is up to whoever fills them.
/// </summary>
public class CAnimStateConfig {
    string m_sStateName;

    string m_sClipName;

    float m_fLength;

    System.Collections.Generic.List<string> m_lstFunctionName;

    System.Collections.Generic.List<float> m_lstNormalizedTime;

    System.Collections.Generic.List<string> m_lstExtraArgs;

    public string StateName {
        get {
            return this.m_sStateName;
        }
        set {
            this.m_sStateName = value;
        }
    }

    public string ClipName {
        get {
            return this.m_sClipName;
        }
        set {
            this.m_sClipName = value;
        }
    }

    public float Length {
        get {
            return this.m_fLength;
        }
        set {
            this.m_fLength = value;
        }
    }

    public System.Collections.Generic.List<string> ListFunctionName {
        get {
            // Created only when first read; a setter given null puts the field back in this state,
            // so the next read returns a new empty list.
            if (this.m_lstFunctionName == null) {
                this.m_lstFunctionName = new System.Collections.Generic.List<string>();
            }
            return this.m_lstFunctionName;
        }
        set {
            this.m_lstFunctionName = value;
        }
    }

    public System.Collections.Generic.List<float> ListNormalizedTime {
        get {
            if (this.m_lstNormalizedTime == null) {
                this.m_lstNormalizedTime = new System.Collections.Generic.List<float>();
            }
            return this.m_lstNormalizedTime;
        }
        set {
            this.m_lstNormalizedTime = value;
        }
    }

    public System.Collections.Generic.List<string> ListExtraArgs {
        get {
            if (this.m_lstExtraArgs == null) {
                this.m_lstExtraArgs = new System.Collections.Generic.List<string>();
            }
            return this.m_lstExtraArgs;
        }
        set {
            this.m_lstExtraArgs = value;
        }
    }
}

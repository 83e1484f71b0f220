namespace garlaVik.Meta {
	//**********************************************
	// Storage for MetaPropertyValue
	// not link with list storage structure
	public class MetaValue {
		private object m_value;
		private MetaPropertyDef m_propdef;
		public MetaValue() {}
		public MetaPropertyDef PropertyDef {
			get {
				return m_propdef;
			}
			set {
				m_propdef = value;
			}
		}
		public object Value {
			get {
				return m_value;
			}
			set {
				m_value = value;
			}
		}
	}
}

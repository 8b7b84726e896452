namespace Zenlevel.HOG.Messaging {
	/// <summary>
	/// Abstract Signal base class
	/// @see ISignal
	/// </summary>
	public abstract class ABaseSignal : ISignal {
		protected string _hash;


		protected ABaseSignal() {
		}


	  /// <summary>
	  /// Computed once from the runtime type, so every instance of one signal class has the same
	  /// hash.
	  /// </summary>
	  public string hash {
	   get {
	      if (string.IsNullOrEmpty(_hash))
	         _hash = GetType().ToString();
	      return _hash;
	   }
	}
				
	}
}

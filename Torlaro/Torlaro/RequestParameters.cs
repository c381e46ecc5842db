using System.Runtime.Serialization;

namespace Torlaro
{
	/// <summary>
	/// The positional parameters a REST request or response carries, as one array.
	/// </summary>
	[DataContract(Namespace = "www.Torlaro.com")]
	public class RequestParameters
	{
		[DataMember]
		public object[] parms { get; set; }

		public RequestParameters()
			: this(0)
		{
		}

		public RequestParameters(int count)
		{
			parms = new object[count];
		}

		public void Set(int index, object value)
		{
			parms[index] = value;
		}
	}
}

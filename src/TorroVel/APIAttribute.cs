/*
 * Tags a request class with its endpoint path, an optional description and a persisted flag; only
 * the path is a constructor argument.
 */
using System;

namespace TorroVel{

	[AttributeUsage (AttributeTargets.Class)]
	public class APIAttribute : Attribute {
		public string uri;
		public string description;
		public bool persisted;
		
		public APIAttribute(string uri){
			this.uri = uri;
		}
	}
}

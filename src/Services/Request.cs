/*
 * Result of a service call: a payload object, an Error code and the raw response text.
 */
using System;

namespace AgricultureApp.Services
{
    public class Request
	{
		public Object payload;
		public Error error;
        public string response;
		public Request() { }
	}
}

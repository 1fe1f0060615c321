/*
 * Carries one or more service errors, and optionally the network exception behind them. JSON
 * deserialization goes through the list constructor, which throws when the list is null. The other
 * two constructors wrap a single ServiceError, and they are the only way to set networkException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Platform.Sdk.Models
{
    public class ErrorResponse
    {
        public readonly List<ServiceError> errors;
        public readonly Exception networkException;

        public ServiceError FirstError
        {
            // Returns null when the list is empty.
            get { return errors.FirstOrDefault(); }
        }
        
        [JsonConstructor]
        public ErrorResponse(List<ServiceError> errors)
        {
            this.errors = errors ?? throw new InvalidOperationException("received an empty error list; check that the URL you are using is correct");
        }
        
        public ErrorResponse(int code, string message, Exception networkException = null) : this(new ServiceError(code, message), networkException)
        {
        }

        public ErrorResponse(ServiceError error, Exception networkException = null)
        {
            errors = new List<ServiceError> {error};
            this.networkException = networkException;
        }
        
        public override string ToString()
        {
            var tmp = "";
            foreach (var e in errors)
            {
                if (tmp != "")
                {
                    tmp += ", ";
                }
                // Each error is wrapped in angle brackets and joined with ", ". Two errors give
                // "errors: <code: 1, message: "a">, <code: 2, message: "b">", and an empty list
                // gives "errors: ".
                tmp += "<" + e + ">";
            }
            return "errors: " + tmp;
        }
    }
}

/*
 * Carries a list of field-level ValidationError entries under ErrorCode 32. Each error names a
 * field, a validation type and a message, and ToString shows the message.
 */
using System;
using System.Collections.Generic;

namespace MesaUtilities
{
    [Serializable]
    public class ValidationError
    {
        public string FieldId { get; set; }
        public ValidationType ValidationType { get; set; }
        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            return this.ErrorMessage;
        }

        public ValidationError() { }
    }

    [Serializable]
    public class ValidationException : DoNotLogException
    {
        public override int ErrorCode
        {
            get
            {
                return 32;
            }
        }
        /// <summary>
        /// Errors is null until a list is passed in or assigned, or until AddError creates one.
        /// </summary>
        public List<ValidationError> Errors { get; set; }
        private static readonly string VALIDATIONERRORMESSAGE = "Invalid parameter";

        public ValidationException()
            : base(VALIDATIONERRORMESSAGE)
        { }

        public ValidationException(string message)
            : base(message)
        { }

        public ValidationException(string message, List<ValidationError> errors)
            : this(message)
        {
            // Stores the caller's list itself, so later changes to that list show up here.
            this.Errors = errors;
        }

        public void AddError(ValidationError error)
        {
            // Null errors are ignored.
            if (error != null)
            {
                if (this.Errors == null)
                {
                    this.Errors = new List<ValidationError>();
                }
                this.Errors.Add(error);
            }
        }
    }
}

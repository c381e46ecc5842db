using System;
using System.Globalization;

namespace Torlaro
{
    /// <summary>
    /// The parameter slots that a request or a response carries across the Remoting channel. Each
    /// slot is addressed by index (the RequestParms_* constants name them).
    /// </summary>
    [Serializable]
    public class CBRequestBase
    {
        private const string ErrMsgInvalidNumberOfRequestParms = "Invalid number of request parameters.";

        private object[] requestParams = new object[0];

        public CBRequestBase()
        {
        }

        public CBRequestBase(int requestParmCount)
        {
            InitRequestParams(requestParmCount);
        }

        /// <summary>
        /// Number of parameter slots.
        /// </summary>
        public int Count
        {
            get { return requestParams.Length; }
        }

        /// <summary>
        /// Makes count empty slots; earlier values are dropped.
        /// </summary>
        public void InitRequestParams(int count)
        {
            requestParams = new object[Math.Max(count, 0)];
        }

        /// <summary>
        /// Stores a value in a slot. A slot beyond the current count adds the slots up to it.
        /// </summary>
        public void SetRequestParam(int index, object value)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (index >= requestParams.Length)
            {
                Array.Resize(ref requestParams, index + 1);
            }
            requestParams[index] = value;
        }

        /// <summary>
        /// The value of a slot, or null for a slot that does not exist.
        /// </summary>
        public object GetRequestParam(int index)
        {
            if (index < 0 || index >= requestParams.Length)
            {
                return null;
            }
            return requestParams[index];
        }

        /// <summary>
        /// The value of a slot as T, or T's default when it holds something else.
        /// </summary>
        public T GetRequestParam<T>(int index)
        {
            object value = GetRequestParam(index);
            return value is T ? (T)value : default(T);
        }

        public string GetRequestParamString(int index)
        {
            object value = GetRequestParam(index);
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int GetRequestParamInt(int index)
        {
            return GetRequestParamInt(index, 0);
        }

        /// <summary>
        /// The slot as a number; defaultValue when it is empty or not a number.
        /// </summary>
        public int GetRequestParamInt(int index, int defaultValue)
        {
            object value = GetRequestParam(index);
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                int result;
                return int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
            }
        }

        public bool GetRequestParamBool(int index)
        {
            return GetRequestParamBool(index, false);
        }

        /// <summary>
        /// The slot as a flag: a bool, a number (non-zero is true) or the text true/false, 1/0;
        /// defaultValue otherwise.
        /// </summary>
        public bool GetRequestParamBool(int index, bool defaultValue)
        {
            object value = GetRequestParam(index);
            if (value is bool)
            {
                return (bool)value;
            }
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            bool flag;
            if (bool.TryParse(text, out flag))
            {
                return flag;
            }
            long number;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return defaultValue;
        }

        /// <summary>
        /// The slot as a Guid (a Guid or its text); Guid.Empty otherwise.
        /// </summary>
        public Guid GetRequestParamGuid(int index)
        {
            object value = GetRequestParam(index);
            if (value is Guid)
            {
                return (Guid)value;
            }
            Guid result;
            return value != null && Guid.TryParse(value.ToString(), out result) ? result : Guid.Empty;
        }

        /// <summary>
        /// The slot as a date (a DateTime, or its text as the client's culture writes it); DateTime.MinValue otherwise.
        /// </summary>
        public DateTime GetRequestParamDate(int index)
        {
            return MesaUtilities.MesaUtilsBase.ParseDate(GetRequestParam(index));
        }

        /// <summary>
        /// The slot as a value of enum T, given as T, as its number or as its name; defaultValue
        /// when it is none of these.
        /// </summary>
        public T GetRequestParamEnum<T>(int index, T defaultValue) where T : struct
        {
            object value = GetRequestParam(index);
            if (value is T)
            {
                return (T)value;
            }
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            T result;
            if (Enum.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), true, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// Throws when fewer than parameterCount slots arrived.
        /// </summary>
        public void ValidateRequest(int parameterCount)
        {
            if (Count < parameterCount)
            {
                throw new ArgumentException(ErrMsgInvalidNumberOfRequestParms);
            }
        }

        /// <summary>
        /// Throws when the request is missing or carries fewer than parameterCount slots.
        /// </summary>
        public static void ValidateRequest(CBRequestBase cbRequest, int parameterCount)
        {
            if (cbRequest == null)
            {
                throw new ArgumentNullException("cbRequest", ErrMsgInvalidNumberOfRequestParms);
            }
            cbRequest.ValidateRequest(parameterCount);
        }
    }
}

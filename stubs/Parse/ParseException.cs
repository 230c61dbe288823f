// Stand-in for Parse's ParseException: the error a faulted Parse task holds, with Parse's error codes.
using System;

namespace Parse {
	public class ParseException : Exception {
		public enum ErrorCode {
			OtherCause = -1,
			ConnectionFailed = 100,
			ObjectNotFound = 101,
			InvalidQuery = 102,
			InvalidClassName = 103,
			MissingObjectId = 104,
			InvalidKeyName = 105,
			InvalidJSON = 107,
			ScriptFailed = 141,
			UsernameMissing = 200,
			PasswordMissing = 201,
			UsernameTaken = 202,
			SessionMissing = 206,
			AccountAlreadyLinked = 208,
			InvalidSessionToken = 209
		}

		public ParseException(ErrorCode code, string message) : base(message) {
			Code = code;
		}

		public ErrorCode Code { get; private set; }
	}
}

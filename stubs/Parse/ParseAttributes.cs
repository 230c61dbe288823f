// Stand-in for Parse's ParseClassName and ParseFieldName attributes that map subclasses and properties to stored names.
using System;

namespace Parse {
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class ParseClassNameAttribute : Attribute {
		public ParseClassNameAttribute(string className) {
			ClassName = className;
		}

		public string ClassName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ParseFieldNameAttribute : Attribute {
		public ParseFieldNameAttribute(string fieldName) {
			FieldName = fieldName;
		}

		public string FieldName { get; private set; }
	}
}

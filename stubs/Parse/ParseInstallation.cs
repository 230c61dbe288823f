// Stand-in for Parse's ParseInstallation: this device's _Installation object, kept between starts.
namespace Parse {
	[ParseClassName("_Installation")]
	public class ParseInstallation : ParseObject {
		public ParseInstallation() {
		}

		public static ParseInstallation CurrentInstallation {
			get { return ParseClient.CurrentInstallation; }
		}
	}
}

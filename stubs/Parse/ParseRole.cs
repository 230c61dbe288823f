// Stand-in for Parse's ParseRole: the _Role class (a name and the users in it) as query results.
namespace Parse {
	[ParseClassName("_Role")]
	public class ParseRole : ParseObject {
		public ParseRole() {
		}
	}
}

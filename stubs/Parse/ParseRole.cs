// Stand-in for Parse's ParseRole: the _Role class, as query results.
namespace Parse {
	[ParseClassName("_Role")]
	public class ParseRole : ParseObject { }
}

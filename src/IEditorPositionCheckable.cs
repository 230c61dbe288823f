/// <summary>
/// A component told by EditorPositionUpdateCheck when its transform has been moved.
/// </summary>
public interface IEditorPositionCheckable
{
	void OnEditorPositionChanged();
}

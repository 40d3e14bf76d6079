/// <summary>
/// The kind of a generation template, as a layer asks for a count of each kind; the code names no
/// kind, the scene's templates set them.
/// </summary>
public enum GenerateTemplateTypes
{
}

/// <summary>
/// How a progress bar grows: by scaling or by filling an image.
/// </summary>
public enum ProgressBarFillType
{
    Scale,
    FillImage
}

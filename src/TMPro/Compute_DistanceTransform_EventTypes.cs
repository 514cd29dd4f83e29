namespace TMPro
{
    /// <summary>
    /// Event types of a distance field computation.
    /// </summary>
    public enum Compute_DistanceTransform_EventTypes { Processing, Completed };
}

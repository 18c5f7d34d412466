/// <summary>
/// default(StreamFlags) has both flags false.
/// </summary>
internal struct StreamFlags {
    public System.Boolean IsActive;
    public System.Boolean IsPaused;
}

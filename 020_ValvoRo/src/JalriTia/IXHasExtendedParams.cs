namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A module with extended parameters, sent with SetExtendedParametersBeforeStart.
    /// </summary>
    public interface IXHasExtendedParams<TParamEx> : IXModule where TParamEx : struct
    {
        TParamEx ExtendedParameters { get; set; }
    }
}

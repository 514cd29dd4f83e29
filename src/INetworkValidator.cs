/// <summary>
/// Reports whether network validation has finished and whether to proceed.
/// </summary>
public interface INetworkValidator
{
    bool IsDone { get; }

    bool Proceed { get; }

    void ValidateNetwork(bool isOptional);
}

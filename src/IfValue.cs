/// <summary>
/// An entry of BinaryHeap, ordered by fValue (smallest first).
/// </summary>
public interface IfValue
{
    int fValue { get; }
}

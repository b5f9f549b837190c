using System.Collections;

/// <summary>
/// A step run as a coroutine; callback is called when it is done.
/// </summary>
public interface IAction
{
    System.Action callback { get; set; }
    object returnValue { get; }
    int priority { get; }

    IEnumerator Execute();
}

/// <summary>
/// Direction of a swipe gesture, where None means no swipe was made.
/// </summary>
public enum Swipe { None, Left, Right };

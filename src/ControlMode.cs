/// <summary>
/// Control modes start at 1, so a default zero matches neither.
/// </summary>
public enum ControlMode {
	simple = 1, touch = 2
}

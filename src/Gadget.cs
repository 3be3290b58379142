/// <summary>
/// Lists thirteen named gadget kinds, with None as the zero default.
/// </summary>
public enum Gadget {
	None,
	Capacitor1,
	Capacitor2,
	Capacitor3,
	Resistor1,
	Resistor2,
	Resistor3,
	RedLed,
	GreenLed,
	BlueLed,
	Barrier,
	Terminal,
	Exit
}

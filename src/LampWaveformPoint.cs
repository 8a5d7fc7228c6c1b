/// <summary>
/// Stores one time and amplitude pair; the default constructor gives time 0.0 and amplitude 1.0,
/// and either value can be replaced later.
/// </summary>
public class LampWaveformPoint {
	double time;
	double amplitude;

	public LampWaveformPoint()  {
		time = 0.0;
		amplitude = 1.0;
	}

	public LampWaveformPoint(double time, double amplitude)  {
		this.time = time;
		this.amplitude = amplitude;
	}

	public double Time {
		get { return time; }
		set { time = value; }
	}

	public double Amplitude  {
		get { return amplitude; }
		set { amplitude = value; }
	}
}

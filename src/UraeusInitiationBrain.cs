// The initiation scene zooms in on its own camera, as the pharaoh's does.
public class UraeusInitiationBrain : PharaohSpinsBrain {
}

// Plain stand-in for the UI widget toolkit's slider: a progress bar the player drags.
public class UISlider : UIProgressBar
{
}

// Stand-in for NGUI's UISlider: a progress bar the player drags (the host's `slide` sets value).
public class UISlider : UIProgressBar {
}

// Stand-in for the ex2D sprite plugin: a sprite keeps what is set on it; draws nothing.
public class exSprite : exSpriteBase
{
}

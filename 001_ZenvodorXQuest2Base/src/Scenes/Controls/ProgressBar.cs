/*
 * Draws a horizontal bar from three sprites, each scaled to Width by Height: a background, an
 * upgrade layer and a fill layer. Setting Value or UpgradedValue crops the matching sprite's
 * texture to that fraction of MaxValue. Because of this, the constructor has to set the sizes and
 * MaxValue and build the sprites before it assigns any value.
 */
using Cocos2D;

namespace Zenvodor.XQuest2Base.Scenes.Controls
{
  internal class OpacityBox
  {
    public OpacityBox()
    {
    }
  }

  /// <summary>
  /// A simple progress bar.
  /// </summary>
  public class ProgressBar : CCNode
  {
    /// <summary>
    /// The width.
    /// </summary>
    public float Width { get; set; }

    /// <summary>
    /// The height.
    /// </summary>
    public float Height { get; set; }

    public float Value
    {
      get
      {
        return this._value;
      }
      set
      {
        this._value = value;
        this.UpdateValue();
      }
    }

    public float UpgradedValue
    {
      get
      {
        return this._upgradedValue;
      }
      set
      {
        this._upgradedValue = value;
        this.UpdateUpgradedValue();
      }
    }

    public float MaxValue
    {
      get;
      private set;
    }

    float _value;
    float _upgradedValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressBar"/> class.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    /// <param name="value">Value.</param>
    public ProgressBar(float width, float height, float value, float maxValue)
    {
      this.Width = width;
      this.Height = height;
      this.MaxValue = maxValue;

      // This has to run before Value is set, because the Value setter calls UpdateValue, which
      // uses fillSprite.
      this.InitProgressBar();
      this.Value = value;
      this.UpgradedValue = 0;
    }

    private void InitProgressBar()
    {
      CCSprite bgSprite = new CCSprite("prgbar_bg");
      bgSprite.ScaleX = this.Width / bgSprite.ContentSize.Width;
      bgSprite.ScaleY = this.Height / bgSprite.ContentSize.Height;
      // Anchor (0,1) pins the top-left corner of the sprite to the node's origin, so the bar
      // extends right and down and cropping trims it from the right.
      bgSprite.AnchorPoint = new CCPoint(0, 1);
      this.AddChild(bgSprite);

      this.upgradeSprite = new CCSprite("prgbar_upgrade");
      this.upgradeSprite.ScaleY = this.Height / this.upgradeSprite.ContentSize.Height;
      this.upgradeSprite.ScaleX = this.Width / this.upgradeSprite.ContentSize.Width;
      this.upgradeSprite.AnchorPoint = new CCPoint(0, 1f);
      // The unscaled width is kept because SetTextureRect changes ContentSize, and every later
      // crop is computed from this original width.
      this.origUpgWidth = this.upgradeSprite.ContentSize.Width;
      this.AddChild(this.upgradeSprite);

      // The fill is added last so it draws over the upgrade layer, which shows only where
      // UpgradedValue exceeds Value.
      this.fillSprite = new CCSprite("prgbar_fill");
      this.fillSprite.ScaleY = this.Height / this.fillSprite.ContentSize.Height;
      this.fillSprite.ScaleX = this.Width / this.fillSprite.ContentSize.Width;
      this.fillSprite.AnchorPoint = new CCPoint(0, 1);
      this.origFillWidth = this.fillSprite.ContentSize.Width;
      this.AddChild(this.fillSprite);
    }

    float origFillWidth;
    CCSprite fillSprite;

    float origUpgWidth;
    CCSprite upgradeSprite;

    public void UpdateValue()
    {
      // For example, a texture width of 200 with Value 30 and MaxValue 120 gives a crop of
      // 200*30/120 = 50. ScaleX still applies, so the bar shows a quarter of Width.
      float actFillWidth = this.origFillWidth * this.Value / this.MaxValue;
      this.fillSprite.SetTextureRect(new CCRect(0, 0, actFillWidth, this.fillSprite.ContentSize.Height));
    }

    public void UpdateUpgradedValue()
    {
      float actFillWidth = this.origUpgWidth * this.UpgradedValue / this.MaxValue;
      this.upgradeSprite.SetTextureRect(new CCRect(0, 0, actFillWidth, this.upgradeSprite.ContentSize.Height));
    }
  }
}

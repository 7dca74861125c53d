/*
 * Wraps encoder setting enums with display captions from the localized resources: bitrate control
 * mode, encoder type and NVIDIA preset. Each constructor hands the value to the EnumInfo base and
 * then sets the inherited caption field through a switch, so captions come only from resource
 * strings and never from the enum names themselves.
 */
using System.Windows;
using qualelia.Utility;
using qualelia.Capture.Encoders;
using qualelia.CaptureCAM.Util;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
  public class BitrateControlTypeInfo : EnumInfo<BitrateControlType>
  {
    public BitrateControlTypeInfo(BitrateControlType value) : base(value)
    {
      // The base constructor has already run, so only caption is left to set here.
      switch (value)
      {
        case BitrateControlType.Cbr:
          this.caption = Properties.Resources.BitrateControl_CBR;
          break;
        case BitrateControlType.Vbr:
          this.caption = Properties.Resources.BitrateControl_VBR;
          break;
        // Any other value, such as an integer cast to the enum, gets the Invalid caption instead
        // of being left unset.
        default:
          this.caption = Properties.Resources.BitrateControl_Invalid;
          break;
      }
    }
  }

  public class EncTypeInfo : EnumInfo<EncoderType>
  {
    public EncTypeInfo(EncoderType value) : base(value)
    {
      switch (value)
      {
        case EncoderType.DummyNoEnc:
          this.caption = Properties.Resources.Enc_Dummy;
          break;
        case EncoderType.Intel:
          this.caption = Properties.Resources.Enc_Intel;
          break;
        case EncoderType.Nvidia:
          this.caption = Properties.Resources.Enc_Nvidia;
          break;
        default:
          this.caption = Properties.Resources.Enc_Invalid;
          break;
      }
    }
  }

  public class PresetInfo : EnumInfo<NvPreset>
  {
    public PresetInfo(NvPreset value) : base(value)
    {
      switch (value)
      {
        case NvPreset.HP:
          this.caption = Properties.Resources.NvPreset_HP;
          break;
        case NvPreset.HQ:
          this.caption = Properties.Resources.NvPreset_HQ;
          break;
        case NvPreset.Lossless:
          this.caption = Properties.Resources.NvPreset_Lossless;
          break;
        case NvPreset.LowLatencyHP:
          this.caption = Properties.Resources.NvPreset_LowLatencyHP;
          break;
        case NvPreset.LowLatencyHQ:
          this.caption = Properties.Resources.NvPreset_LowLatencyHQ;
          break;
        // Unlike the two switches above, any unlisted preset falls back to the Default caption
        // rather than an Invalid one.
        default:
          this.caption = Properties.Resources.NvPreset_Default;
          break;
      }
    }
  }
}

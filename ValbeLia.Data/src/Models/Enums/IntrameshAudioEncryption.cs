/*
 * Intramesh audio encryption: None, the zero default, or Mlkem.
 */
namespace ValbeLia.Models.Enums;

public enum IntrameshAudioEncryption
{
    None = 0,
    Mlkem = 1,
}

/*
 * A signal carrying one bool, which CellphoneRingingComponent listens for to show or hide its
 * phone.
 */
using Zenlevel.HOG.Messaging;
public class PhoneRingSignal : ASignal<bool>
{
}

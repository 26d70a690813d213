// Stand-in for the host's standard room rate line view: the rate code, which the agent clicks for the rules.
using System.Windows.Data;
using System.Windows.Documents;

namespace HotelAvailability.Module.Std.Views
{
    public class HotelRoomRatesLineView : Span
    {
        public HotelRoomRatesLineView()
        {
            var rate = new Run();
            rate.SetBinding(Run.TextProperty, new Binding("Room.RateCode") { Mode = BindingMode.OneWay });
            var amount = new Hyperlink(rate);
            amount.SetBinding(Hyperlink.CommandProperty, new Binding("AmountClick"));
            Inlines.Add(amount);
        }
    }
}

using PrineNo.Areas.Authentication;
using PrineNo.Controls;
using PrineNo.Host;

namespace PrineNo.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void Starts_on_sign_in_then_on_the_pin_page_once_a_user_is_stored()
        {
            Assert.IsType<LoginPage>(Top);
            SignInWithPin();

            Phone = Phone.Start();
            Assert.IsType<PinPage>(Top);
        }
    }
}

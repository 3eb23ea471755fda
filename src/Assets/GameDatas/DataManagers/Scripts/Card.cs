public class Card
{    public void SetupParameter(CardModel.Param src) {
    }
} // public class Card

// 秘密の質問の変更
public class RegisterChangeQuestionModel : BaseModel
{
	public class RequestChangeQuestion
	{
		/// <summary>
		/// Static path, sent with the new question type and answer.
		/// </summary>
		public static string URL = "ajax/regist/changesecretquestion";

		public int secretQuestionType;
		public string secretQuestionAnswer;
	}
}

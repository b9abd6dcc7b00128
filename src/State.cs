/// <summary>
/// State.
///
/// States of the game flow.
/// </summary>
public enum State{
	/// <summary>
	/// Values count up from 0 in declaration order, so inserting or reordering members shifts every
	/// later number and changes the meaning of any stored integers.
	/// </summary>
	Initialization,
	Transition,
	TextureLoading,
	Idle,
	WaitingForCallBack,
	Listening,
	ClosingUp,
	WaitingForAnimation,
	AutoReturning,
	QueryTreasure,
	LoadingSave,
	GettingName,
	LoadingProfile,
	LoadingHistory,
	LoadingAvatarFrames,
	FinalSetUp,
	EnteringMenu,
	QueryIAB,
	QuerySubscription,
	SignInCheck,
	EnteringGamePlay,
	WaitingForMenuAnimation,
	Reset,
	QueryInvite,
	QueryLeaderboards,
	QuerySignIn,
	GamePlayEntered,
	WaitingForUpgrade,
	Up,
	Down,
	Playing,
	InitializingSetting,
	TransitionSetting,
	CloseSetting,
	LeavingGamePlay,
	EnteringGameOver,
	ShowAd,
	Calculating,
	/// <summary>
	/// C# allows the trailing comma after the last member.
	/// </summary>
	NextGame,
}

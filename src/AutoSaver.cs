/*
 * Saves to a fixed autosave file on a timer and posts a "Game saved." message after each save.
 */
using System;
using UniRx;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class AutoSaver : AbstractSaver {
	[Inject] PlayerSettings settings;
	[Inject] Signal.EventHappened message;
	[Inject] WorldController world;

	[Inject]
	private void Init() {
		// Ticks count 0, 1, 2… every 5 minutes. With Autosave 2, ticks 0, 2 and 4 pass, so a save
		// happens every 10 minutes. A value of 0 or less turns it off, and no save happens while
		// world.IsFinished is false.
		Observable.Interval(TimeSpan.FromMinutes(5))
			.Where(x => world.IsFinished)
			.Where(x => settings.Autosave.value > 0 && x % settings.Autosave.value == 0).SubscribeVoid(Save).AddTo(world);
	}

	public void Save() {
		Save(pathLibrary.Directory + "/autosave" + extension, "Auto save");
		message.Fire(new MessageInfo() {
			text = "Game saved.",
			icon = "Time",
			jingle = false
		});
	}
}

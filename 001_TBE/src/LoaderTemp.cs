/*
 * Builds a fixed in-memory list of VideoTMP entries, each made from one title string, when the
 * component wakes, and hands them out by list index.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoaderTemp : MonoBehaviour {

	/// <summary>
	/// Public, so the list can be read directly as well as through getVideo; Awake replaces it with
	/// a fresh list.
	/// </summary>
	public List<VideoTMP> mVideoList;

	// Use this for initialization
	void Awake () {
		// A new list is created before any Add, so anything the list held before Awake is
		// discarded rather than appended to.
		mVideoList = new List<VideoTMP>();

		// Order of these calls fixes each entry's index: this first title is index 0, and the 79
		// entries run up to index 78 at the last call.
		mVideoList.Add(new VideoTMP("Shining"));
		mVideoList.Add(new VideoTMP("M Train"));
		mVideoList.Add(new VideoTMP("Mothers, Tell Your Daughters"));
		mVideoList.Add(new VideoTMP("Career of Evil"));
		mVideoList.Add(new VideoTMP("Symphony for the City of the Dead"));
		mVideoList.Add(new VideoTMP("The Bunker Diary"));
		mVideoList.Add(new VideoTMP("Fire Engine No. 9"));
		mVideoList.Add(new VideoTMP("Salt A Story of Friendship in a Time of War"));
		mVideoList.Add(new VideoTMP("To Kill a Mockingbird"));
		mVideoList.Add(new VideoTMP("Pride and Prejudice"));
		mVideoList.Add(new VideoTMP("Animal Farm"));
		mVideoList.Add(new VideoTMP("The Book Thief"));
		mVideoList.Add(new VideoTMP("Gone With the Wind"));
		mVideoList.Add(new VideoTMP("The Giving Tree"));
		mVideoList.Add(new VideoTMP("The Hitchiker's Guide to the Galaxy"));
		mVideoList.Add(new VideoTMP("The Fault of Our Stars"));
		mVideoList.Add(new VideoTMP("Wuthering Heights"));
		mVideoList.Add(new VideoTMP("Crime and Punishment"));
		mVideoList.Add(new VideoTMP("Of Mice and Men"));
		mVideoList.Add(new VideoTMP("The Perks of Being a Wallflower"));
		mVideoList.Add(new VideoTMP("Brave New World"));
		mVideoList.Add(new VideoTMP("The Secret Garden"));
		mVideoList.Add(new VideoTMP("The Great Gatsby"));
		mVideoList.Add(new VideoTMP("A Thousand Splendid Suns"));
		mVideoList.Add(new VideoTMP("The Adventures of Huckleberry Finn"));
		mVideoList.Add(new VideoTMP("The Odyssey"));
		mVideoList.Add(new VideoTMP("Dune"));
		mVideoList.Add(new VideoTMP("Outlander"));
		mVideoList.Add(new VideoTMP("Mad Max Fury Road"));
		mVideoList.Add(new VideoTMP("Star Wars The Force Awakenes"));
		mVideoList.Add(new VideoTMP("Inside out"));
		mVideoList.Add(new VideoTMP("Spotlight"));
		mVideoList.Add(new VideoTMP("The Martian"));
		mVideoList.Add(new VideoTMP("Carol"));
		mVideoList.Add(new VideoTMP("Sicario"));
		mVideoList.Add(new VideoTMP("Ex Machina"));
		mVideoList.Add(new VideoTMP("The Revenant"));
		mVideoList.Add(new VideoTMP("45 Years"));
		mVideoList.Add(new VideoTMP("Jurassic World"));
		mVideoList.Add(new VideoTMP("Straight Outta Compton"));
		mVideoList.Add(new VideoTMP("Mission Impossible - Rogue Nation"));
		mVideoList.Add(new VideoTMP("Brooklyn"));
		mVideoList.Add(new VideoTMP("Creed"));
		mVideoList.Add(new VideoTMP("Anomalisa"));
		mVideoList.Add(new VideoTMP("Tangerine"));
		mVideoList.Add(new VideoTMP("The Big Short"));
		mVideoList.Add(new VideoTMP("Bridge of Spies"));
		mVideoList.Add(new VideoTMP("Crimson Peak"));
		mVideoList.Add(new VideoTMP("Beasts of No Nation"));
		mVideoList.Add(new VideoTMP("Avangers Age of Ultron"));
		mVideoList.Add(new VideoTMP("The Hateful Eight"));
		mVideoList.Add(new VideoTMP("Me and Earl and the Dying Girl"));
		mVideoList.Add(new VideoTMP("The Gift"));
		mVideoList.Add(new VideoTMP("Spectre"));
		mVideoList.Add(new VideoTMP("The Diary of a Teenage Girl"));
		mVideoList.Add(new VideoTMP("Son of Saul"));
		mVideoList.Add(new VideoTMP("Trainwreck"));
		mVideoList.Add(new VideoTMP("Furious 7"));
		mVideoList.Add(new VideoTMP("The End of the Tour"));
		mVideoList.Add(new VideoTMP("Room"));
		mVideoList.Add(new VideoTMP("The Lobster"));
		mVideoList.Add(new VideoTMP("Dope"));
		mVideoList.Add(new VideoTMP("Ant-Man"));
		mVideoList.Add(new VideoTMP("The Danish Girl"));
		mVideoList.Add(new VideoTMP("Terminator Genisys"));
		mVideoList.Add(new VideoTMP("Slow West"));
		mVideoList.Add(new VideoTMP("Magic Mike XXL"));
		mVideoList.Add(new VideoTMP("Spy"));
		mVideoList.Add(new VideoTMP("Amy"));
		mVideoList.Add(new VideoTMP("The Walk"));
		mVideoList.Add(new VideoTMP("Queen of Earth"));
		mVideoList.Add(new VideoTMP("Steve Jobs"));
		mVideoList.Add(new VideoTMP("Mistress America"));
		mVideoList.Add(new VideoTMP("Far from the Madding Crowd"));
		mVideoList.Add(new VideoTMP("Cartel Land"));
		mVideoList.Add(new VideoTMP("Black Mass"));
		mVideoList.Add(new VideoTMP("Mississippi Grind"));
		mVideoList.Add(new VideoTMP("The Hunger Games Mockingjay - Part 2"));
		mVideoList.Add(new VideoTMP("Chappie"));
	}

	/// <summary>
	/// Indexes the list directly, so any index below 0 or above 78 throws
	/// ArgumentOutOfRangeException instead of returning null.
	/// </summary>
	public VideoTMP getVideo(int index) {
		// Returns the stored instance itself, so changes made through the result are seen by every
		// later caller of the same index.
		return mVideoList[index];
	}
}

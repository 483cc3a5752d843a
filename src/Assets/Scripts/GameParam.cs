/*
 * Holds game-wide settings and content as static members: limits, flags, palette colors, tutorial
 * and currency enums, and fixed tables of scene and note text. No instance members are shown, so
 * everything is reached by class name and lives for the life of the app; a flag set while one
 * Unity scene is loaded still holds after another loads, until some code assigns it again. Logic
 * sits in one method and two properties: GetHeartColor picks one of six private colors from a
 * level number, deviceiOSVersion pulls a whole major number out of the OS string, and
 * IsConversionAvailable returns a constant.
 */
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Every member is static, so this class is a shared store rather than an object to create. Most
/// fields are neither const nor readonly, so any code can overwrite them at run time and every
/// later reader sees the new value; only the colors and text tables are readonly.
/// </summary>
public class GameParam
{
	/// <summary>
	/// A plain mutable int rather than a const, so it is read at run time and any code may assign
	/// it; the class gives the number no further meaning, and nothing here compares against it.
	/// </summary>
	public static int APP_VERSION = 1984;

	/// <summary>
	/// Starts true and is a mutable static, so its value can be changed at run time and stays
	/// changed for the rest of the session.
	/// </summary>
	public static bool IsCheatBuild = true;

	/// <summary>
	/// A ceiling value only; nothing in this class clamps a balance against it, so keeping totals
	/// at or under 99999 falls to whoever reads it. Being a mutable static int, it can be raised at
	/// run time without a rebuild.
	/// </summary>
	public static int MAX_COINS = 99999;

	/// <summary>
	/// Same limit as MAX_COINS but a separate field, so changing one leaves the other alone; the
	/// two Currency members COIN and GEM line up with these two caps.
	/// </summary>
	public static int MAX_GEMS = 99999;

	/// <summary>
	/// Private, so it is reachable only through GetHeartColor, which returns it for any level
	/// outside 0 through 4, such as -1 or 5. Each channel is written as a 0-255 value divided by
	/// 255 to fit the 0-1 range that Unity's Color uses: 60/255 is about 0.235. The three-argument
	/// constructor sets alpha to 1, so every palette color in this class is fully opaque.
	/// </summary>
	private static readonly Color HEART_LEVEL_ZERO = new Color(
		r: 60.0f / 255.0f,
		g: 40.0f / 255.0f,
		b: 35.0f / 255.0f);

	/// <summary>
	/// Returned by GetHeartColor for level 0, not level 1: the heart names run one step ahead of
	/// the level numbers. Channels work out to roughly 0.208, 0.400 and 0.365.
	/// </summary>
	private static readonly Color HEART_LEVEL_ONE = new Color(
		r: 53.0f / 255.0f,
		g: 102.0f / 255.0f,
		b: 93.0f / 255.0f);

	/// <summary>
	/// Returned for level 1. Example: 88/255 is about 0.345, 173/255 about 0.678 and 157/255 about
	/// 0.616.
	/// </summary>
	private static readonly Color HEART_LEVEL_TWO = new Color(
		r: 88.0f / 255.0f,
		g: 173.0f / 255.0f,
		b: 157.0f / 255.0f);

	/// <summary>
	/// Returned for level 2. It shares its green value, 173, with HEART_LEVEL_TWO, so the two
	/// differ only in red and blue.
	/// </summary>
	private static readonly Color HEART_LEVEL_THREE = new Color(
		r: 131.0f / 255.0f,
		g: 173.0f / 255.0f,
		b: 73.0f / 255.0f);

	/// <summary>
	/// Returned for level 3; channels are about 0.682, 0.408 and 0.584.
	/// </summary>
	private static readonly Color HEART_LEVEL_FOUR = new Color(
		r: 174.0f / 255.0f,
		g: 104.0f / 255.0f,
		b: 149.0f / 255.0f);

	/// <summary>
	/// Returned for level 4, the highest level that GetHeartColor maps; a red of 254 gives about
	/// 0.996, just under the 1.0 maximum.
	/// </summary>
	private static readonly Color HEART_LEVEL_FIVE = new Color(
		r: 254.0f / 255.0f,
		g: 87.0f / 255.0f,
		b: 63.0f / 255.0f);

	/// <summary>
	/// Public and readonly, so the field cannot be reassigned. Unity's Color is a struct, so a
	/// caller who reads it gets its own copy, and changing that copy's channels leaves this field
	/// as it is. Alpha is 1, as for all colors here.
	/// </summary>
	public static readonly Color TEXT_COLOR = new Color(
		r: 50.0f / 255.0f,
		g: 28.0f / 255.0f,
		b: 51.0f / 255.0f);

	/// <summary>
	/// Same construction as TEXT_COLOR: an opaque readonly color made from 0-255 channels scaled by
	/// 1/255.
	/// </summary>
	public static readonly Color TEXT_COLOR2 = new Color(
		r: 185.0f / 255.0f,
		g: 85.0f / 255.0f,
		b: 101.0f / 255.0f);

	/// <summary>
	/// A light color: every channel is above 210 of 255, so each comes out above about 0.82. It is
	/// built the same way as the other two text colors.
	/// </summary>
	public static readonly Color TEXT_COLOR3 = new Color(
		r: 253.0f / 255.0f,
		g: 245.0f / 255.0f,
		b: 214.0f / 255.0f);

	/// <summary>
	/// Members take implicit values from 0 upward in declaration order, so WELCOME is 0, DONE is 18
	/// and NONE is 19. Inserting, removing or reordering a member shifts the number of every member
	/// after it, which changes any value stored or compared as an int.
	/// </summary>
	public enum TutorialState
	{
		/// <summary>
		/// First member, value 0, and so the default value of any TutorialState field or variable
		/// that is never assigned; CurrentTutorialState is set to NONE explicitly instead.
		/// </summary>
		WELCOME,
		/// <summary>
		/// Many members come in pairs with a 2 suffix; each is its own value with its own number,
		/// not an alias of the member without the suffix.
		/// </summary>
		WAIT_GO_TO_SHOP,
		SHOP_TEXT,
		WAIT_PRESS_ITEM_TAB,
		WAIT_SWIPE_TO_TEA,
		BUY_TEXT,
		WAIT_GO_TO_INVENTORY,
		/// <summary>
		/// Value 7; a separate member from WAIT_PRESS_ITEM_TAB, value 3, even though the names
		/// differ only by the suffix.
		/// </summary>
		WAIT_PRESS_ITEM_TAB2,
		INVENTORY_TEXT,
		WAIT_SWIPE_TO_TEA2,
		EQUIP_TEXT,
		WAIT_EQUIP_TEA,
		/// <summary>
		/// Value 12; the step after WAIT_EQUIP_TEA, value 11. The two stay distinct values.
		/// </summary>
		WAIT_EQUIP_TEA2,
		EQUIP_COFFEE_TEXT,
		WAIT_PRESS_COFFEE_TAB,
		WAIT_SWIPE_TO_COFFEE,
		WAIT_EQUIP_COFFEE,
		SUSPEND_GAME_TEXT,
		/// <summary>
		/// Value 18, the last member before NONE.
		/// </summary>
		DONE,
		/// <summary>
		/// Value 19, the last member and the one CurrentTutorialState starts at.
		/// </summary>
		NONE
	}

	/// <summary>
	/// Implicit values: COIN is 0 and GEM is 1. Adding a member at the end keeps both values;
	/// inserting one before GEM would shift it.
	/// </summary>
	public enum Currency
	{
		/// <summary>
		/// Value 0, so also the default for an unassigned Currency.
		/// </summary>
		COIN,
		GEM
	}

	// Theme indexes, in the order of the themes' previews (Cafe1..Cafe11).
	public enum CafeThemeNames
	{
		/// <summary>
		/// Value 0; the members run 0 to 10 in order, 11 in all.
		/// </summary>
		BEIGE_ONE,
		BEIGE_TWO,
		CREAM,
		GREEN,
		PINK,
		/// <summary>
		/// Value 5. The name is used as it stands; renaming it breaks any code that refers to it by
		/// name.
		/// </summary>
		TURQOISE,
		BLUE,
		BROWN,
		RED_ONE,
		RED_TWO,
		/// <summary>
		/// Value 10 and the last of the 11 members, so a theme count taken from this enum is 11.
		/// </summary>
		ORANGE
	}

	/// <summary>
	/// Starts false. Like every flag below, it is a mutable static, so once set it stays set across
	/// scene loads until code assigns it again.
	/// </summary>
	public static bool IsWhiteDayEvent = false;

	/// <summary>
	/// Starts true, unlike most flags here, so a reader that checks it before anything assigns it
	/// sees true.
	/// </summary>
	public static bool WillGiveStarterPack = true;

	/// <summary>
	/// Starts false.
	/// </summary>
	public static bool WillShowName = false;

	/// <summary>
	/// Starts false; a separate flag from IsNewDayNews, so the two can be set independently.
	/// </summary>
	public static bool IsNewDayRewards = false;

	/// <summary>
	/// Starts false.
	/// </summary>
	public static bool IsNewDayNews = false;

	/// <summary>
	/// Starts true, so a check made before any assignment sees true.
	/// </summary>
	public static bool HasWatchedVideo = true;

	/// <summary>
	/// Starts true.
	/// </summary>
	public static bool WillReset = true;

	/// <summary>
	/// Starts false.
	/// </summary>
	public static bool WillCloseMenu = false;

	/// <summary>
	/// Starts false; it sits beside IsFromCafe as a second independent flag, so both can be true at
	/// once unless code clears one when setting the other.
	/// </summary>
	public static bool IsFromCollections = false;

	/// <summary>
	/// Starts false.
	/// </summary>
	public static bool IsFromCafe = false;

	/// <summary>
	/// Starts false.
	/// </summary>
	public static bool WillCenterToExpansion = false;

	/// <summary>
	/// Starts false.
	/// </summary>
	public static bool IsAdsOn = false;

	/// <summary>
	/// Starts false.
	/// </summary>
	public static bool IsCostumeTutorial = false;

	/// <summary>
	/// Starts false, so until some code sets it, readers see no connection.
	/// </summary>
	public static bool IsInternetAvailable = false;

	/// <summary>
	/// Starts false; a separate flag from IsInternetAvailable, so the two can disagree, for example
	/// checking true while available is still false.
	/// </summary>
	public static bool IsCheckingInternet = false;

	/// <summary>
	/// Raw bytes, not a Sprite object, and null until something assigns an array; any reader must
	/// handle null before using its Length or contents.
	/// </summary>
	public static byte[] AnnouncementSprite = null;

	/// <summary>
	/// Vector3.one is (1, 1, 1). Vector3 is a struct, so assigning it to a transform's scale copies
	/// the value, and later changes to one side do not reach the other.
	/// </summary>
	public static Vector3 AnnouncementScale = Vector3.one;

	/// <summary>
	/// Null until code assigns a list, so Add or Count on it before then throws
	/// NullReferenceException. The field holds the list reference only; any code that reads the
	/// field and adds to that list changes the one shared list.
	/// </summary>
	public static List<Character> s_newCGList = null;
	/// <summary>
	/// A second, independent list with the same null start; filling one of the two leaves the other
	/// null.
	/// </summary>
	public static List<Character> s_newCGListTwo = null;

	/// <summary>
	/// Also null at start and separate from the two lists above.
	/// </summary>
	public static List<Character> s_newNoteList = null;

	/// <summary>
	/// Starts at NONE, value 19, not at WELCOME, value 0; the start value is set here explicitly
	/// rather than left as the enum default.
	/// </summary>
	public static TutorialState CurrentTutorialState = TutorialState.NONE;

	/// <summary>
	/// A jagged array of 33 scenes, each an array of lines with its own length; the lines are in
	/// reading order. In C#, the size in each new string[n] must equal the number of lines listed,
	/// or the code does not compile, so adding or removing a line means changing n to match. Lines
	/// mix narration and quoted dialogue, and the tokens @ and _ appear both as speaker prefixes
	/// and inside text; every scene holds an empty string partway through. readonly only fixes the
	/// outer reference: any code can still replace an inner array or a line.
	/// </summary>
	public static readonly string[][] s_cgTexts = new string[33][]{
		new string[14] { // Shiro
		    "Someone left you a beautiful handwritten letter. The letter contains a love poem and request to meet you on the school rooftop.",
		    "You're wondering who this eloquent individual really is. Is he really going to do what you think he'll do?",
		    "It's almost the designated time so you temporarily close up shop and head to the rooftop. You open the door to the rooftop.",
		    "",
		    "Standing against the rooftop railing, you see @.",
		    "@: \"_. I've been waiting for you.\"",
		    "He's blushing, looking down at his feet.",
		    "_: \"You wanted to see me, senpai?\"",
		    "@: \"I-I need to tell you something.\"",
		    "He takes a deep breath and looks into your eyes. The usually shy and gentle @ has a very assertive and determined expression on his face.",
		    "@: \"Ever since I met you, my world started to change. I used to keep to myself a lot, spending time alone in the library.\"",
		    "@: \"I really thought that living in my head was better than talking to other people. But you changed all of that.\"",
		    "@: \"You asked how I was everyday and slowly, I opened up my world to you. I realized that spending time with you was more interesting than any story I could read.\"",
		    "@: \"I like you, _. Won't you let me write my own story with you?\""
		},
		new string[10] { // Kusakabe
		    "@ approaches you with a pouty look on his face. He hands you his stuffed bunny.",
		    "@: \"This is yours. I don't want it anymore.\"",
		    "_: \"What's wrong? Why are you upset? You look so cute when you're all pouty, though!\"",
		    "@: \"That's the problem! I'm always just 'cute' to everybody.\"",
		    "He whines \"Everyone never takes me seriously. I can be mature and manly too!\"",
		    "_: \"Why would you want to be that? You're fine the way you are.\"",
		    "",
		    "@ grabs both of your hands and looks at you with puppy-dog eyes.",
		    "@: \"Because if I'm just cute to you, you'll never consider me as a man. They said you wouldn't take my feelings seriously if I kept acting the way I do.\"",
		    "@: \"Am I really just fine the way I am? Can you really see more than just some troublesome kid?\""
		},
		new string[11] { // Shinomiya
		    "@ is lying down on the couch again. He's tossing and turning. Usually it just takes seconds for him to fall asleep. You approach him and ask.",
		    "_: \"What's the matter, @?\"",
		    "He sits up, and you sit beside him.",
		    "@: \"I can't sleep. I'm kind of uncomfortable, and I need something to cushion my head.\"",
		    "",
		    "Suddenly, he lies down with his head on your lap.",
		    "@: \"There, that's perfect.\"",
		    "@: \"You know, I couldn't stop wondering about why I kept coming back to this cafe. I walk here from my dorm everyday to get coffee.\"",
		    "@: \"I usually find routines like that quite troublesome. I can just save myself the effort and make instant coffee in my room.\"",
		    "@: \"Then I slowly figured it out. I come here to see you. I would do anything to see you everyday.\"",
		    "@: \"As long as it's for you, any amount of work feels effortless.\""
		},
		new string[12] { // Minato
		    "@ comes into the cafe with a canvas in tow.",
		    "_: \"Welcome, Touya-senpai!\"",
		    "The canvas is wrapped in a sheet. He comes up to the counter and holds it towards you.",
		    "_: \"Is that your newest creation?\"",
		    "@: \"It is! It is my ultimate masterpiece. I have felt so inspired these past few weeks. I've wanted to show it to you.\"",
		    "",
		    "He pulls the sheet off.",
		    "_: \"Wait, is that...\"",
		    "@: \"Yes. It's you. Before I met you, I was having trouble finding motivation to paint.\"",
		    "@: \"But when I saw you, something inside me changed. Suddenly, I started feeling all sorts of emotions. I realized I was falling for you.\"",
		    "@: \"I needed to express all these emotions that I started feeling. I found my inspiration to paint again. It's all because of you.\"",
		    "@: \"Will you be my muse?\""
		},
		new string[12] { // Ryuu
		    "You hear loud drumming coming from outside. No doubt it's @ again. You wonder for what festival this is for.",
		    "Nothing seems to be scheduled in the school calendar.",
		    "@: \"_! Come on out.\"",
		    "You hear him say from outside. You wonder what this could be. You open the cafe door.",
		    "",
		    "@ is on a taiko drum, surrounded by people waving banners with hearts on them.",
		    "@: \"I will show you, with this drum performance, the strength of my feelings for you.\"",
		    "He takes a deep breath.",
		    "@: \"HYAAAAA!\"",
		    "He keeps a drumming a loud and steady rhythm.",
		    "@: \"This beat represents the beat of my heart when I'm with you, strong and steady.\"",
		    "@: \"Seeing you fills me with so much energy and passion for life. Everyday feels like a festival when I'm with you.\""
		},
		new string[14] { // Aikawa
		    "@ sits at his usual table. Although for some reason, he didn't bring his books or research papers. He's just sitting there in his lab suit looking at you calmly.",
		    "_: \"Reiji-senpai. Here is your tea.\"",
		    "@: \"_. Will you help me test a certain theory?\"",
		    "_: \"Huh? An experiment? Okay.\"",
		    "@: \"Can you sit beside me, please?\"",
		    "You sit down, and @ faces you.",
		    "",
		    "Suddenly, he puts his arms around you and pulls you into a hug.",
		    "_: \"Eh?!?\"",
		    "@: \"Just as I suspected, my heart starts beating faster when I'm near you. My theory is correct. I do indeed have feelings for you.\"",
		    "_: \"What?\"",
		    "@: \"I thought at first I was catching some sort of sickness. My pulse was racing, and I was feeling flustered all the time. Then I realized these symptoms only occurred when I was around you or when I was thinking about you.\"",
		    "He hugs you tighter.",
		    "@: \"I like you, _.\""
		},
		new string[14] { // Kaoru
		    "@ is sitting by himself again. Except today, instead of a game console, he's holding a phone in his hand.",
		    "_: \"@, you're not playing a game today?\"",
		    "@: \"I am. I'm playing an otome game, a dating simulation.\"",
		    "@: \"You wanna help me play?\"",
		    "You pull up a chair and sit right next to him.",
		    "_: \"I didn't know you were into that kind of thing.\"",
		    "@: \"I'm not. But I need to earn EXP.\"",
		    "_: \"EXP? For what?\"",
		    "",
		    "@: \"Experience points for the real thing.\"",
		    "He puts one of his arms around you and keeps playing the game.",
		    "@: \"I like you, _. But I didn't know how to make you fall for me, so I tried to build a strategy through these games. Turns out it's not that easy but I'll try my best.\"",
		    "He looks at you and smiles.",
		    "@: \"Love is the hardest game of all. And I must win your heart.\""
		},
		new string[9] { // Fujoushi
		    "A delicious aroma wafts through the air. You look up and see @ coming towards you with a soup pot.",
		    "@: \"_.\"",
		    "_: \"Yes?\"",
		    "@: \"I want you to try my latest creation!\"",
		    "",
		    "@: \"I made this new recipe with you in mind. Everyday, I'd come here to eat freshly baked pastries that you made.\"",
		    "@: \"Staying here with you made me feel right at home. I wanted to make my cooking to express the way you make me feel.\"",
		    "He holds a spoon full of soup up to your mouth.",
		    "@: \"Here, won't you try to understand my feelings for you?\""
		},
		new string[8] { // Isumi
		    "_: \"Welcome!\"",
		    "You welcome the next customer who walks in. It's @, but he's cut his hair really really short.",
		    "_: \"@! What happened to your magnificent pompadour?\"",
		    "",
		    "@: \"I had to cut it... People around me said it made me look like a gangster.\"",
		    "@: \"The way I looked and acted seemed to attract trouble. And I couldn't have that anymore, if I wanted to get closer to you.\"",
		    "@: \"I want to get to know you better. I want to be the man that you could depend on. Someone who wouldn't bring you any closer to danger.\"",
		    "@: \"If I had to change the way I looked to be that man, so be it. I'd do anything for you, _.\""
		},
		new string[13] { // 1U
		    "\"_!\" Someone behind you shouts as they burst through the doors of the cafe.",
		    "It's @, out of breath, still in his varsity jacket.",
		    "@: \"We won the championship! We did it!\"",
		    "He holds up a gold trophy above his head.",
		    "_: \"That's amazing!!! I knew you guys could do it! Congratulations!\"",
		    "He sets the trophy on one of the tables and comes closer to you.",
		    "",
		    "@: \"It's all thanks to you!\"",
		    "He scoops you up in his arms and carries you like a bride.",
		    "@: \"You're my lucky charm! Ever since I met you, I've been winning games left and right!\"",
		    "_: \"What do you mean? You've been doing that on your own!\"",
		    "@: \"But it's you who inspires me and motivates me to do my best! You've always believed the team and I could win.\"",
		    "@: \"I'm pretty sure if you're by my side, I can achieve anything!\""
		},
		new string[9] { //Hakaze
		    "@ enters the cafe. He is wearing his full prince costume again. He holds in his arms a large bouquet of roses.",
		    "\"_!\" He calls out.",
		    "_: \"@!\"",
		    "He hands you the bouquet of flowers.",
		    "@: \"These are for you, my princess!\"",
		    "",
		    "He takes your hand and kisses it.",
		    "@: \"You were always helping me practice my lines. I realized that every time we rehearsed a scene together, I completely forgot that it was only a scene and forgot that I was just acting.",
		    "@: \"I slowly began to mean what I said. And I wished the princess' words were your own. I wished you were my princess in real life. So, what do you say? Will you let me be your prince?\""
		},
		new string[11] { // Akatsukai
		    "Everyone seems to have gone home, and you're alone with @. As usual, he's not saying anything, except for the occasional bleat.",
		    "But when you turn to look at him, he is staring at you intently.",
		    "_: \"Uhm. Is something the matter?\"",
		    "@: \"_.\"",
		    "_: \"EH? YOU CAN TALK?\"",
		    "@: \"Yeah... Did you really think I was a goat?\"",
		    "",
		    "@ takes off the goat head. Underneath the mask is a handsome dark-haired boy with soft features.",
		    "@: \"Thanks for letting me hang around here all the time. Even with the goat head on, you still talk to me and greet me.\"",
		    "@: \"You don't avoid me like other people. Thank you for that. My name is Akira.\"",
		    "@: \"If it's okay with you, I'd like to hang out with you and talk properly. With the mask off, that is.\""
		},
		new string[12] { // Italian
		    "You see a rolled-up scroll placed on the cafe counter. You open it up and lay it on the table.",
		    "On the scroll was an arrangement of pressed flowers combined with a perfectly-painted kanji character.",
		    "@: \"Do you like it?\"",
		    "You look up to see @ approaching.",
		    "_: \"It's really beautiful! Is this for me?\"",
		    "@: \"Yes. It is.\"",
		    "_: \"This is...\"",
		    "@: \"That is the kanji for love.\"",
		    "",
		    "He rolls up the scroll and puts it in your palm.",
		    "@: \"It took me a long time to realize it, but I have feelings for you. Everyday, I practiced calligraphy to encapsulate the simple, elegant beauty of words.\"",
		    "@: \"And everyday coming to this cafe, I slowly realized that there was such a beauty before my eyes, far more beautiful than anything I could create. _, will you accept this letter of love?\""
		},
		new string[13] { // Eugeo
		    "@ often helps out at the cafe. Today, he stayed behind to clean the tables while you do coffee inventory in the store room.",
		    "You finish the task and step out to see @ waiting for you.",
		    "@: \"This way, my lady.\"",
		    "_: \"@? What is it?\"",
		    "@: \"I've prepared something for you.\"",
		    "He takes your hand and leads you to the dining area. On one of the tables, there was a gorgeous assortment of cakes and tea.",
		    "He pulls a chair out and motions for you to sit.",
		    "@: \"You always seem to be serving and assisting everyone else. I want you to experience being on the other side for once.\"",
		    "",
		    "@ goes down on on knee and takes your hand.",
		    "@: \"_, you of all people exude all the qualities of what a modern day lady should be. You are smart, hardworking, and kind.\"",
		    "@: \"As a butler, I want you to be the lady I serve. There is no one more ideal in my mind.\"",
		    "@: \"Will you let me stay by your side forever?\""
		},
		new string[15] { // Suzuna
		    "You're making a delivery to the student council office. You open the office door to see the president on his laptop, surrounded by stacks of documents.",
		    "_: \"President.\"",
		    "@: \"Ah! _.\"",
		    "He flashes you a warm smile and stops typing.",
		    "@: \"Thank you for delivering my coffee.\"",
		    "You set his coffee on his desk. @ hasn't been to the 3rd year cafe recently. You decide to leave, since he seems really busy.",
		    "_: \"Thank you for your order! I'll be going now!\"",
		    "As you turn back and open the door, he comes up from behind and pushes it closed.",
		    "",
		    "@: \"Wait.\"",
		    "You face him and lean back onto the door. The usually calm, composed president looks quite flustered.",
		    "@: \"Don't leave yet. I wanted to see you. I haven't had a chance to since I've been so busy.\"",
		    "@: \"I've been going too crazy this entire time not being able to talk to the person I like.\"",
		    "_: \"What? You like me?\"",
		    "@: \"Yes I do. I like you, _. So will you stay with me a bit longer?\""
		},
		new string[13] { // Rei
		    "The teacher's assistant fell asleep at the computer again. It seems he's still typing his college thesis. You put some rejuvenating tea on the desk.",
		    "His hand reaches out and grabs your apron.",
		    "@: \"No... thesis papers... don't fly away.\"",
		    "He's talking in his sleep. Suddenly, he tugs down hard on your apron and you get pulled along with it. You tumble into him.",
		    "*THUD* You both fell to the floor.",
		    "",
		    "You open your eyes and see @'s face just inches from yours.",
		    "@: \"What? Huh? Waah! I'm sorry!\"",
		    "_: \"Uhm, Senpai. You accidentally grabbed me in your sleep.\"",
		    "@: \"Oh my gosh. I'm so sorry. Are you okay?\"",
		    "_: \"I think so. I crashed into you first, so the fall wasn't as bad.\"",
		    "@: \"Sorry! I really didn't mean to do that.\"",
		    "_: \"It's okay. But, uhm, senpai. Can I get up now?\""
		},
		new string[12] { // Asahina
		    "A handsome boy with slicked back hair enters the cafe. He seems familiar and you try to remember where you've seen him before.",
		    "_: \"@?\"",
		    "@: \"_! Yo! It's been a while.\"",
		    "_: \"You look a bit... different today.\"",
		    "@: \"Oh yeah, this is what I normally look like when I've had a good night's sleep. I recently just finished my thesis so I've had some time to recover.\"",
		    "_: \"That's good to hear! Congratulations!\"",
		    "",
		    "He steps towards you and reaches for your hand.",
		    "@: \"_. I'd like to thank you for always making me feel welcome in this cafe.\"",
		    "@: \"Whenever I felt tired, seeing you working hard for and looking after the well being of the guests gave me the strength to go on.\"",
		    "@: \"Even though I've finished my thesis, I still want to come by the cafe and visit you.\"",
		    "@: \"Will you let me continue to do so?\""
		},
		new string[12] { // Senagi
		    "You're in the storeroom putting away some tableware. It's closing time already. Suddenly, you hear someone burst through the front door.",
		    "As you pull open the storeroom door to see who it is, the person pushes their way into the storeroom closet. It's the senpai who people say is a famous idol.",
		    "_: \"Sorry, you're not allow--\"",
		    "",
		    "He covers your mouth with one hand and puts his fingers to his lips.",
		    "@: \"Shhh. I'm hiding from my fans. Somehow, they got past school security.\"",
		    "The storeroom is pretty cramped. You take care not to move as you might knock into each other.",
		    "Outside you hear people run past the cafe, high-pitched voices squealing.",
		    "\"Suzuki! We just want your autograph!\"",
		    "When the voices fade away, he removes his hand and sighs.",
		    "@: \"Sorry about that. I didn't know what else to do! Thanks for letting me hide here!\"",
		    "@: \"I'm Suzuki. But I'm sure you already knew that.\""
		},
		new string[15] { // Natsuki
		    "@ asked to meet you at the park near the school. When you get to the park, it is seemingly empty.",
		    "You walk around and see him waiting on one of the benches.",
		    "@: \"_!\"",
		    "He gets up excitedly to greet you.",
		    "_: \"Uhm, @. Why aren't there any people around?\"",
		    "@: \"I reserved the entire park for the afternoon.\"",
		    "_: \"Eh? Why?\"",
		    "",
		    "He reaches out to you and holds your hand.",
		    "@: \"I want to have a normal date with the person I like. Shall we take a stroll?\"",
		    "_: \"A date??\"",
		    "@: \"Yes. This is a date. I like you. You try to understand me, and you're not blinded by fame. Thank you for treating me like a normal person.\"",
		    "@: \"I know that of all people, you see me for who I really am. But that's not the only reason I like you. You're kind, helpful, and hardworking.\"",
		    "@: \"You're a really interesting person. I would like find out even more things about you.\"",
		    "@: \"Would you want to go out with me again?\""
		},
		new string[12] { // Ritsu
		    "You are wiping down the tables when you hear someone playing the guitar. It's the silver-haired guy again.",
		    "Some students say that he's the lead singer of a famous band. You can hear him softly singing to the guitar. His voice is deep and soothing.",
		    "He notices you staring and stops playing.",
		    "",
		    "@: \"What is it?\"",
		    "_: \"Ah! Sorry, I didn't mean to disturb you!\"",
		    "@: *Sigh* \"Ugh. I thought this cafe was safe from fangirls since it's inside the school. I'm so tired of this.\"",
		    "_: \"Eh? I don't even know your name!\"",
		    "@: \"Oh, you've never heard of my band?\"",
		    "_: \"No. I haven't heard you sing until today. Your voice is beautiful. I couldn't help but listen.\"",
		    "@: \"Oh, thank you. It's nice to see someone appreciate my music instead of my looks.\"",
		    "@: \"I'm Yamato. You can sit down and listen to me play more.\""
		},
		new string[11] { // Mitome
		    "You enter the stadium for @'s concert. He gave you a ticket and you've always wanted to see him perform with his band.",
		    "The entire place is packed. Hundreds of fans are screaming the band's name. You didn't know @ was this famous.",
		    "An usher guides you through the aisles and finally instructs you to your seat. It was in a special VIP section, first row, right in middle.",
		    "You sit down and the crowd roars to life. The curtain opens and in the middle of the stage right across you is @.",
		    "@: \"Good evening everyone!\"",
		    "@: \"We're BLACK STARZ! Thank you for coming to our show!\"",
		    "",
		    "Suddenly, his gaze falls on you.",
		    "@: \"But before we start, I'd like to invite someone special to me onstage\"",
		    "He extends his hand towards you.",
		    "@: \"_ would you join me? I wrote this next song for you\""
		},
		new string[10] { // Jouga
		    "Barely anyone visited the cafe today. Everyone's studying for exams.",
		    "You brought your books and notes. You're trying to solve last week's math problems. Concentrating so hard on studying you don't even notice someone come in.",
		    "\"You're doing it wrong.\" A voice says from behind you.",
		    "You turn to see one of the teachers looking over your shoulder.",
		    "@: \"You should be using a different technique for that problem. Here let me show you.\"",
		    "",
		    "He leans over your shoulder and takes your pencil. His face is inches from yours. He's pretty young-looking for a teacher.",
		    "@: \"You just use this factor over here and you're done. Do you understand?\"",
		    "_: \"Ah! Yes, I did. Thank you very much!\"",
		    "@: \"I am @. I wish my troublesome homeroom students studied as hard as you. If you want, I can come by when I'm free and tutor you.\""
		},
		new string[13] { // Katori
		    "Your exam scores for all subjects were almost perfect. This is all because of @'s tutoring. You look for him and find him alone in the teacher's lounge, checking papers.",
		    "_: \"@!",
		    "He looks up and smiles widely.",
		    "@: \"Ah! _.\"",
		    "_: \"I scored so well in almost all my exams! It's all because of your tutoring, sensei! Thank you for being so patient with me.\"",
		    "@: \"It was no trouble at all!\"",
		    "_: \"You don't have to worry about teaching me anymore now that exams are over!\"",
		    "He shifts his gaze and looks down at the papers with a troubled expression on his face.",
		    "_: \"Ah, you seem too busy. I'll go now. Thanks again!\"",
		    "",
		    "As you're leaving, you suddenly feel @'s arms wrap around you.",
		    "@: \"Wait. I know our tutoring sessions are over, but I don't want to stop spending time with you. You've put me in a really difficult situation as a teacher.\"",
		    "@: \"You've become so much more than just a student to me. But I will wait until you graduate. But I promise then, I'll approach you properly.\""
		},
		new string[11] { // Mizushima Ryou
			"It's that boy who always sits on the table with your old stuffed bear. He pets its head and gazes at it longingly.",
			"You bring his coffee over. He looks up.",
			"@: \"Thank you.\"",
			"Suddenly, his eyes widen and he reaches out and grabs your arm.",
			"@: \"Wait! I know you!\"",
			"_: \"Eh?\"",
			"",
			"@: \"It's me @! I was your neighbor but I moved away after my grade school graduation!\"",
			"_: \"@? Ah! Take-niichan! It's nice to see you again!\"",
			"@: \"It's been such a long time. Thank you for keeping this bear I gave you.\"",
			"@: \"It's great to know that I can visit you anytime at this cafe! Please take care of me!\""
		},
		new string[11] { // Tsukishima
			"@ sits quietly in the corner. His face looks like he's deeply concerned about something. He keeps glancing over to you. You come up to him to serve his coffee.",
			"_: \"Take-niichan? Are you okay? Is something the matter?\"",
			"@: \"_, will you sit with me for a while? I need to talk to you about something.\"",
			"",
			"@: \"I'm sorry if I've been acting weird these past few days. I've been thinking about things lately and I realized something.\"",
			"_: \"Yes?\"",
			"@: \"I'd like you to stop calling me Take-niichan. You see, I've never really seen you as a little sister.\"",
			"_: \"What? What do you mean?\"",
			"@: \"I've always liked you, _, even since we were kids.\"",
			"@: \"I hope we can be more than what we were before.\"",
			"He leans in and closes his eyes."
		},
		new string[14] { // Ryoma
			"You accidentally burned your hand while trying to prepare a cup of boiling tea. Thankfully, the school has an infirmary. You wrap your hand in a towel and head there.",
			"You knock on the infirmary door and enter. You see a man in a doctor's suit sitting by the desk. It's @.",
			"@: \"May I help you? Oh my, _! What happened?\"",
			"_: \"I burned my hand a bit preparing tea.\"",
			"@: \"Here, let me have a look.\"",
			"",
			"Sensei removes your hand from the towel and gently holds it.",
			"@: \"Ah, I'm glad it's not as grave as I thought it would be. But it still looks like it hurts quite a bit.\"",
			"_: \"I'm just glad it's on the back of my hand so it shouldn't affect my work or studying too much.\"",
			"@: \"Still, I think it'll be better if you take the day off to rest your hand.\"",
			"He then opens a jar of ointment.",
			"@: \"This might sting a bit but it'll help the wound heal faster.\"",
			"He spreads the ointment on the burn, careful not to put any pressure on it. He then wraps it a clean bandage.",
			"@: \"There. All done. Take care of yourself, okay? I'll just be here if you need me.\""
		},
		new string[14] { // Rokuhara
			"It's been a busy morning in the cafe today. You were up studying all night for today's test. You feel really tired but you still have classes later.",
			"You decide to take a nap in the infirmary. There is still some time before your next class. You enter the infirmary and find no one there.",
			"@ must be on a break or something. You lie down on an empty infirmary bed and close your eyes. Suddenly the door opens and you hear someone walk into the room.",
			"@: \"_?\"",
			"He lowers his voice to a whisper.",
			"@: \"Oh, she's asleep.\"",
			"",
			"Suddenly, you feel his warm lips on your forehead.",
			"@: \"You always work so hard. I wish you would take better care of yourself.\"",
			"You keep your eyes closed and pretend to be asleep. Why is he doing this?",
			"@: \"I wish I could tell you how I feel so I would be the one to take care of you. Right now all I can do is watch over you from afar.\"",
			"You decide to keep pretending to be asleep. You didn't quite expect this from the young doctor.",
			"@: \"But someday, when you're older I can be honest with you. I worry about you a lot, _. I really do care deeply about you.\"",
			"@: \"So until I can openly make my intentions clear and openly support you, don't push yourself too hard.\""
		},
		new string[18] { // Hokuto
			"The cafe unexpectedly ran out of supplies today. Thankfully, there is a convenience store just outside of campus.",
			"You are already in front of the store when you see a bunch of girls from other schools crowding around a tall blonde boy. He's wearing your school's uniform.",
			"Guy: \"Who wants to play the pohki game with me?\"",
			"Girl 1:Girl 1: \"I do, @!\"",
			"Girl 2:Girl 2: \"No, @. Pick me!\"",
			"The girls were pushing each other to be in front of him. You try to go around them towards the store entrance but to no avail. @ was blocking the main door.",
			"_: \"Excuse me.\"",
			"@ looks up at you and smirks.",
			"@: \"Well, if it isn't the new girl at school, _.\"",
			"",
			"He pushes his way out of the crowd towards you, and you instinctively back up into the wall.",
			"@: \"I don't think I've introduced myself. The name's @. What are you up to, sweetheart?\"",
			"_: \"Uhm. I was about to buy some sugar for the cafe.\"",
			"@: \"You know, I can give you all the sugar you need.\"",
			"_: \"Huh?\"",
			"@: \"How about you, cutie? Do you want to play the pohki game with me?\"",
			"_: \"Uhm, I'm sorry. I need to get back to the cafe as soon as possible.\"",
			"You manage to squirm away and go into the store."
		},
		new string[13] { // Kanoe
			"You're about to leave the cafe and head home for the day. When you open the front door, you're surprised to see @ waiting outside.",
			"He's hiding something behind his back.",
			"_: \"Oh. Hello, @. Do you need something?\"",
			"@: \"I've been waiting for you. I wanted to come into the shop, but I was too nervous. I've never been like this before.\"",
			"",
			"He brings out a bouquet from behind him and presents it to you.",
			"@: \"_, these are for you.\"",
			"_: \"I bet you do this to all the girls, @.\"",
			"@: \"No. You have to believe me. I've never done this with anyone before. I've never bought anyone flowers.\"",
			"@: \"I'm usually not so formal with my advances. But I figured if I wanted you to take me seriously, I'd have to put in my best effort. You deserve the best after all.\"",
			"@: \"I've never met anyone like you. You're honest and hardworking. You never try to flatter me and get on my good side. You always tell me off when I go too far with my jokes.\"",
			"@: \"That shows you really do care for me as a person. So I'm taking this moment to tell you that I am serious about you, _. I don't want to date any other girl aside from you.\"",
			"@: \"I like you. Will you allow me to show you that what I feel for you is real?\""
		},
		new string[16] { // Mahiru
			"You're cleaning the cafe counter when something hits your arm.",
			"*THUNK*",
			"_: \"Ouch. What was that?\"",
			"You look down and see one of @'s heart arrows on the ground. Thankfully, the impact wasn't very powerful, so it didn't hurt too much.",
			"@: \"Did it work?\"",
			"You look up to see @ approaching you.",
			"_: \"Did what work?\"",
			"@: \"The arrow. Are you in love with me yet?\"",
			"_: \"What? What do you mean?\"",
			"",
			"@: \"It's supposed to make you fall for me. It worked for all the other couples I've paired up. Sorry. I don't really know what to do to make you like me.\"",
			"He looks down at the floor.",
			"@: \"People tell me I'm an expert at love. But really, I've never been in love myself.\"",
			"@: \"I'm always the one giving people dating advice. But I realized when I met you, that I don't have a single clue about love.\"",
			"He looks into your eyes.",
			"@: \"I've never really had a Valentine before. So will you do me the honor of being my first Valentine?\""
		},
		new string[19] { // Shinkai
			"You're enjoying a cup of tea at the counter. The only customer left is the president of the tea ceremony club.",
			"You were nervous when you were first asked to serve him but @ was so nice, he immediately assured you that he liked your tea.",
			"He even gave you samples of his own blends and experiments. You call out to him.",
			"_: \"@! How is your tea? It's the same brew as mine.\"",
			"@: \"It's great. Perfect as always. Do you have some tea leaves that I could take home?\"",
			"_: \"I'll check the storeroom to see if we have some left. Be right back!\"",
			"As you go into the storeroom, you remember that you left the notepad with the tea's stock number on the counter.",
			"",
			"You go back outside to get it but you stop when you see @ behind the counter.",
			"He's hovering over your own cup of tea, holding a strange-looking bottle.",
			"_: \"Uh, @?\"",
			"You startle him and he almost drops the bottle. He turns to you.",
			"The expression on his face is clearly saying that you caught him doing something he shouldn't have been doing.",
			"@: \"_, Uhhh i-it's not what it looks like! I'm j-just adding a bit of syrup to your tea!\"",
			"@: \"Y-yeah! That's right. Just to make it a bit sweeter!\"",
			"_: \"Huh? I thought you said that today's brew was perfect.\"",
			"@: \"Uhhh. Y-yeah! Yeah I did say that! Y-you know what, I guess it doesn't need any syrup! Haha!\"",
			"@: \"Ah! I-I have to go now! My brother called and said he wanted to go home! Bye!\"",
			"He hurriedly runs out of the store."
		},
		new string[21] { // Sousuke
			"You were asked to deliver a pitcher of iced tea to the outdoor archery range.",
			"The weather today is quite humid so you thought the archery team might want something to help cool off.",
			"When you get there though, only one person is in the range. It's @ and he's practicing with a longbow.",
			"He doesn't notice you come in but you don't call out to him as he was in the middle of drawing his bow. His form is  absolutely elegant.",
			"He fires the arrow and it hits the target right in the center.",
			"As he sets down his bow, you approach him.",
			"_: \"@. I brought your order!\"",
			"@: \"Ah! _! Thank you so much! I really needed this!\"",
			"@: \"This is the new blend Onii-san recommended, right?\"",
			"_: \"Yes, it is. Is the entire pitcher just for you?\"",
			"@: \"With the weather today being the way it is, I know I can finish this by the time I'm done training.\"",
			"You notice a light sheen of sweat on his brow. You instinctively grab your handkerchief from your pocket and hand it to him.",
			"",
			"@: \"Oh, thank you so much _! That's really kind of you.\"",
			"He lightly dabs your handkerchief on his brow.",
			"_: \"No problem, senpai. You've been training really hard even in this weather!\"",
			"@: \"Well, I have to practice everyday to achieve perfect aim!\"",
			"@: \"You're no different from me! You work hard everday! You tirelessly run around the campus delivering cafe drinks to all your customers!\"",
			"@: \"I guess we're kind of similar in that aspect. That's one of the things I like about you.\"",
			"_: \"Come again?\"",
			"@: \"Ah, it's nothing. Thanks again for the iced tea.\""
		},
		new string[19] { // Kei
			"You are right outside the store, sweeping up fallen leaves. Even though the cafe is inside the campus, it's still your duty to clean the area around the store.",
			"The bushes nearby are empty today. You don't really know when a certain someone will be there handing out money.",
			"???: \"Hello.\"",
			"A voice behind you suddenly says.",
			"_: \"AH!\"",
			"Startled, you turn towards the direction of the voice and stumble backwards.",
			"You feel yourself falling until suddenly, someone's arm scoops you up and catches you.",
			"",
			"@: \"That was close. Be careful.\"",
			"_: \"What? You were the one who surprised me!\"",
			"@: \"Oh. Sorry about that. I didn't mean to startle you. I guess people have difficulty sensing my presence.\"",
			"_: \"Well, you are a ninja after all.\"",
			"_: \"I've never seen you out of the bushes before, senpai.\"",
			"@: \"I'm currently on break from my part-time job. Also, I couldn't help it this time. I wanted to talk to you.\"",
			"_: \"What about?\"",
			"@: \"I wanted to thank you for always helping me do my job. Not a lot of people would accept money and gems from a suspicious stranger in the bushes.\"",
			"@: \"But you'd still say hello whenever I'm around and sometimes even bring me tea. Thank you for being so nice to me.\"",
			"_: \"This is the first time I've seen your face and heard your voice. It is a nice change.\"",
			"@: \"Really? Then I guess I should spend more time talking to you like this then.\""
		}
	};

	/// <summary>
	/// Sized to 26 entries, not 33 like s_cgTexts, so the two tables cannot share one index range.
	/// Entries 0 to 22 are zero-length arrays, so a loop over them does nothing and reading element
	/// [0] throws IndexOutOfRangeException; only entries 23, 24 and 25 hold text, with 20, 19 and
	/// 25 lines. Some lines use typographic apostrophes, so the file must be saved in an encoding
	/// that keeps them.
	/// </summary>
	public static readonly string[][] s_cgSecondText = new string[26][] {
		new string[0], // 1_shiro_up
		new string[0], // 2_kusakabe_up
		new string[0], // 3_minato_up
		new string[0], // 4_shinomiya_up
		new string[0], // 5_isumi_up
		new string[0], // 6_fujoushi_up
		new string[0], // 7_mutsumi_up
		new string[0], // 8_sendou_up
		new string[0], // 9_ryuu_up
		new string[0], // 10_1U_up
		new string[0], // 11_aikawa_up
		new string[0], // 12_hanadagin_up
		new string[0], // 13_italian_up
		new string[0], // 14_eugeo_up
		new string[0], // 15_suzuna_up
		new string[0], // 16_hakaze_up
		new string[0], // 17_asahina_up
		new string[0], // 18_senna_up
		new string[0], // 19_natsuki_up
		new string[0], // 20_ritsu_up
		new string[0], // 21_mitome_up
		new string[0], // 22_jouga_up
		new string[0], // 23_katori_up
		new string[20] { // 29_kanoe  - MAHIRU COFFEE ONLY
			"You're on your way to the cafe. Your last class just ended and it's time for you to go back to work.",
			"You're walking along the path outside one of the school buildings. You suddenly hear soft footsteps behind you.",
			"You look over your shoulder, but you don't see anyone. So you keep walking.",
			"The feeling that someone is following you has not disappeared.",
			"For the past few days, you've been experiencing the same thing. You’re pretty sure someone's been following you but you haven't been able to catch them.",
			"You decide that this can't go on. You immediately think of a plan.",
			"As you turn at the corner of the building into a blind spot, you immediately spin around to catch whoever's been following you.",
			"",
			"You watch as @ peeks from behind corner. His panicked expression immediately telling you that you've just caught him stalking you.",
			"_: \"@??? What are you doing? Why have you been following me?\"",
			"@: \"I-I'm sorry. I couldn't help it. I-I was too nervous to talk to you after that incident. But I still wanted to see you.\"",
			"@: \"So I just watched you from afar.\"",
			"_: \"What? You shouldn't do that! If you want to talk to me, just say hello!\"",
			"@: \"But after I tried to put a love potion in your drink last time, I didn't think you'd want to talk to me again!\"",
			"_: \"That was a love potion?\"",
			"@: \"It's a specially brewed, concentrated tea that's designed to make you fall in love with me.\"",
			"@: \"I wanted you to like me. The way that I like you. But I realize what I tried to do was wrong.\"",
			"@: \"Forcing you to fall in love with me wouldn't be love at all.\"",
			"@: \"I wasn't sure if you would forgive me for that. So I just kept following you. I guess that was wrong too. Sorry.\"",
			"@: \"I just wanted you to be mine. I like you, _. Will you forgive me?\""
		},
		new string[19] { // sousuke
			"It's time for you to bring some brewed iced tea to the Archery range. It has become sort of a routine for you to make this delivery whenever there's archery team practice.",
			"You go down to the archery range and find a man in a black suit and tie blocking the entrance. He looks like someone's bodyguard.",
			"_: \"Excuse me, I'm here to deliver some iced tea to the archery team!\"",
			"Guard: \"Sorry, no one is allowed to enter the archery range.\"",
			"_: \"What? Why? I don't understand. I always make the delivery at this time.\"",
			"Guard: \"I will receive it for the Sousuke-sama. No one is allowed to disturb the young master's practice time. He has a very important competition coming up soon.\"",
			"_: \"What? Oh... okay. I was hoping to see him. But okay.\"",
			"You hand the tray to the guard and turn to leave, dejected that you could not see @ practice.",
			"You start to walk back to the cafe when you hear someone shout.",
			"???: \"Wait!\"",
			"You turn around and see @ running towards you. You wait for him to catch up to you",
			"@: \"_. I'm so sorry. I didn’t intend for you to be turned away harshly like that. I instructed the guard to not let anyone inside.\"",
			"@: \"But I couldn't bear to see the look on your face when he didn't let you in.\"",
			"",
			"He takes your hand and lovingly puts it on his cheek.",
			"@: \"It's just that I can't afford to be distracted right now. I have very important competition coming up and I need to train hard for it.\"",
			"@: \"And whenever I see you, I can't help but focus on anything but you.\"",
			"@: \"I like you, _. I should have been more honest with my feelings so I didn't have to resort to this. I'm sorry.\"",
			"@: \"After the competition is over, I'll come and see you. You can pick any hour of any day. All my time is yours.\""
		},
		new string[25] { // 31_shin - kei coffee only
			"It is late afternoon. You go outside of the cafe with paper bag full of snacks for @. You have been spending a lot of time with him recently.",
			"You usually hang out while eating snacks and he would give you gems and coins from his part-time job.",
			"@: \"_! Just in time! I want to show you something. Come here!\"",
			"He’s standing beside a tree, near his usual bushy hangout. You approach him but when you blink he suddenly disappears.",
			"_: \"@??? Where did you go?\"",
			"@: \"Over here!\"",
			"His voice is coming from above, in the branches of the tree he was just standing under. He's sitting on one of its larger, sturdier branches.",
			"@: \"Come on up!\"",
			"_: \"How?\"",
			"He extends his hand and you take it. He pulls you up almost effortlessly.",
			"Wow. You didn't know that Kei-senpai was that strong.",
			"You sit beside him. You look out to the horizon and witness one of the most beautiful sunsets you have ever seen.",
			"_: \"This is amazing! What a magnificent view! Thank you for showing this to me.\"",
			"",
			"@: \"This my favorite place to view the sunset in school. I am glad that I can share it with you.\"",
			"He suddenly looks at you with a serious expression.",
			"@: I come from a long line of ninjas. My father trained to be a ninja and so did his father before him.",
			"@: \"They all served as protectors, guarding their chosen masters with their lives.\"",
			"@: \"That is the true purpose in life of a Ninja.\"",
			"@: \"It is tradition, in my family, to swear our fealty as the sun sets.\"",
			"@: \"To symbolize how we are bound to serve those we have chosen to protect until the very end of our lives.\"",
			"@: \"All this time I thought I'd never find myself someone I'd want to protect.\"",
			"@: \"That is... until I met you.\"",
			"@: \"I choose to protect you, _. In the dying light of the sun, I swear to you, no one will ever harm you as long as I breathe.\"",
			"@: \"I am yours, _, yours until the end.\""
		}
	};

	/// <summary>
	/// Also 26 entries. Indexes 0 to 17 and 19 to 25 are zero-length arrays, and only index 18 has
	/// lines: 24 of them, in a new string[] with no stated size, so its length comes from the list
	/// itself and lines can be added without changing a number. The trailing comma after the last
	/// entry is legal C# and does not add an element.
	/// </summary>
	public static readonly string[][] s_cgBirthdayText = new string[26][] {
		new string[0], // 1_shiro_up
		new string[0], // 2_kusakabe_up
		new string[0], // 3_minato_up
		new string[0], // 4_shinomiya_up
		new string[0], // 5_isumi_up
		new string[0], // 6_fujoushi_up
		new string[0], // 7_mutsumi_up
		new string[0], // 8_sendou_up
		new string[0], // 9_ryuu_up
		new string[0], // 10_1U_up
		new string[0], // 11_aikawa_up
		new string[0], // 12_hanadagin_up
		new string[0], // 13_italian_up
		new string[0], // 14_eugeo_up
		new string[0], // 15_suzuna_up
		new string[0], // 16_hakaze_up
		new string[0], // 17_asahina_up
		new string[0], // 18_senna_up
		new string[] {  // 19_natsuki_up - SENNA BIRTHDAY ONLY
			"Today, May 30, is @’s birthday! The students and some of the other sensei have prepared a birthday surprise for him!",
			"It’s almost time for his regular coffee break at the cafe. You all plan to surprise him as soon as he walks in. You hold the tray with birthday cake you’ve prepared.",
			"The cafe door opens and as expected @’s here for his break.",
			"Everyone: \"SURPRISE! Happy Birthday Kyouya-sensei!\"",
			"The students shower him with confetti and streamers.",
			"@: \"Gah!!!\"",
			"He almost stumbles backwards in surprise. His face flushes out of embarrassment and he tries to regain his composure.",
			"14: \"Happy Birthday Sensei! Thank you for always guiding me and entertaining my questions on running the student and disciplinary council.\"",
			"14: \"I hope I conduct myself in a way that will make you proud, Sensei.\"",
			"20: \"Happy Birthday, cranky pants. The students worked hard to prepare this surprise for you! I hope you take this time to relax and enjoy your birthday.\"",
			"20: \"I’ll give you a discount the next time you make another bulk purchase of headache medicine at the infirmary, Kyouya.\"",
			"You come up to him with the cake.",
			"_: \"Happy Birthday Sensei! Make a wish!\"",
			"",
			"Sensei closes his eyes and blows out the candles. You set down the cake and cut him a slice. You use a fork to get a small piece and try to feed it to him.",
			"_: \"I baked this cake just for you, Sensei!\"",
			"@: \"Wait a second. Before we eat cake, I just want to say something.\"",
			"@: \"I really didn’t expect this. I don’t really tell anyone about my birthday.\"",
			"@’s blush deepens even more.",
			"@: \"I kind of hate surprises. But I must admit, this was really nice.\"",
			"@: \"Even though I’m very strict with you guys and I always get angry, you still did this for me. Thank you, everyone.\"",
			"@: \"I haven’t had anyone light birthday candles for me for quite a while.\"",
			"_: \"What things did you wish for when you blew out the candles, Sensei?\"",
			"@: \"I won’t tell you. But I guess now that you’re feeding me cake, at least one of them is coming true.\""
		},
		new string[0], // 20_ritsu_up
		new string[0], // 21_mitome_up
		new string[0], // 22_jouga_up
		new string[0], // 23_katori_up
		new string[0], // 24_mizushima_up
		new string[0], // 25_tsukishima_up
		new string[0], // 26_ryoma_up
	};

	/// <summary>
	/// A flat array of 26 single-line notes, one string per entry rather than a list of lines; the
	/// declared size of 26 must match the count of strings, just as in the jagged tables.
	/// </summary>
	public static readonly string[] s_noteTexts = new string[26] {
		"This is such a nice place to sip tea and read books. I'll let you borrow some of my favorite titles when I visit again!", // Shiro
		"Your cakes are so sweet and their designs are super cute. Teach me how to make them next time!", // Minato
		"Thanks for waking me up in time for class. This is such a great place to nap and the tea is really good.", // Shinomiya
		"Your cafe has perfect lighting for painting sessions. Thanks for letting me hang out and sketch here all the time.", // Kusakabe
		"Your coffee fuels the flame in my soul. I feel so energized and ready to celebrate life!!!", //Ryuu
		"Thanks for the strong coffee. Would you mind if I run some experiments to find out its chemical composition?", // Aikawa
		"Thanks for lending me your collection of games! I'll lend you some of mine next time.", // Kaoru
		"Your pastries are delicious and your company is enjoyable! Five stars for this cafe.", // Isumi
		"Hey. Thanks for the coffee. Sorry for fighting in front of the cafe the other day. See ya.", // Italian
		"Thanks for the meal! Next game is on Saturday! I hope you cheer me on! See ya!", // 1U
		"Princess, thanks for helping me practice my lines for my play. I'll reserve a front row seat for you on opening night.",  // Hakaze
		"Baaaaaaaa.", // Eugeo
		"The flavor of your tea almost mimics the perfect balance of strokes in kanji. Thank you for your service.", // Hanadagin
		"It's such a pleasure working with you! Next time, let me make you some tea!", // Fujoushi
		"Thank you for giving me a nice, orderly place to relax. I look forward to chatting with you again in my next visit.", // Tsukishima
		"The coffee you made me was strong. I was able to accomplish so much for my paper! Thanks!", // Sendou
		"Thanks for letting me hide in the cafe all the time. Let me make it up to you someday.", // Suzuna
		"I wrote a new song. I'll play it for you next time I visit. Just make sure the guitar is ready for me okay?", // Ritsu
		"You're learning faster than I expected. I wish all my students were like you. Thanks for the coffee.", // Jouga
		"Thanks for the tea! My mom wants you to come over for dinner just like old times! Call me when you're free!", // Mizushima
		"I'm glad to see that you are doing well. Thanks for the tea and cakes. They are quite delicious.", // Rokuhara
		"Hey cutie. Thanks for the coffee. If you're free, we should go out sometime. Call me! ;)", // Hokuto
		"The chocolates in this cafe are absolutely delicious! Perfect gifts for Valentine's day.", // Katori
		"It was fun teaching you the tea ceremony steps. I look forward to having tea with you soon!", // Mutsumi
		"Thanks for always bringing me tea during archery training! Your iced tea blend is really refreshing!", // Sousuke
		"Thanks for letting me set-up this bush in your cafe. I'll give you some coins and gems if you see me outside!" // Kei
	};

	/// <summary>
	/// A computed property with no backing field: it recomputes the value from the OS string on
	/// every read. It returns only the whole-number part before the first dot, as a float. Example:
	/// "iPhone OS 12.4.1" loses its prefix to give "12.4.1", the first dot is at index 2, "12" is
	/// parsed, and the result is 12.
	/// </summary>
	public static float deviceiOSVersion
	{
		// Each read repeats the string work below, so a caller that needs the value often can read
		// it once and keep it.
		get
		{
			// SystemInfo.operatingSystem is Unity's description of the running OS, so the rest of
			// this getter works on that text and nothing else.
			string tmpDeviceOS = SystemInfo.operatingSystem;
			// Removes the prefix wherever it appears so the string starts with the version digits;
			// on a platform whose string lacks it, Replace returns the text unchanged and the
			// parsing below works on the full description.
			tmpDeviceOS = tmpDeviceOS.Replace("iPhone OS ", string.Empty);

			float tmpFloat = -1;

			// IndexOf returns -1 when there is no dot and 0 when the text begins with one; the
			// dotIndex > 0 test below sends both of those cases to the other branch.
			int dotIndex = tmpDeviceOS.IndexOf('.');
			// Only the text before the first dot is parsed, so the result is always a whole number
			// such as 12, never 12.4, and the current culture's decimal separator plays no part.
			// When the text before the dot is not a number, for example a description with words
			// ahead of its first dot, TryParse returns false and sets the out value to 0, so the
			// property returns 0.
			float.TryParse(dotIndex > 0 ? tmpDeviceOS.Substring(0, dotIndex) : tmpDeviceOS.Substring(0, 1), out tmpFloat);

			// Returns the parsed major number, or 0 after a failed parse; the TryParse result is
			// not checked, so callers cannot tell a failure from a real 0.
			return tmpFloat;
		}
	}

	/// <summary>
	/// A read-only property with no setter and no backing field; nothing can assign it.
	/// </summary>
	public static bool IsConversionAvailable
	{
		get
		{
			// Returns true on every read, with no platform or state check.
			return true;
		}
	}
	/// <summary>
	/// Maps a level to a heart color, shifted by one name: level 0 gives HEART_LEVEL_ONE, and so on
	/// up to level 4, which gives HEART_LEVEL_FIVE. Any other int, negative or 5 and above, gives
	/// HEART_LEVEL_ZERO, so the method never throws. Example: level 2 returns HEART_LEVEL_THREE,
	/// which is (131, 173, 73)/255.
	/// </summary>
	public static Color GetHeartColor(int level)
	{
		// Each case returns directly, so no case falls through to the next; C# would reject a case
		// section that reached the next label without a return or break.
		switch (level)
		{
		// Level 0 maps to HEART_LEVEL_ONE, about (0.208, 0.400, 0.365).
		case 0:					return HEART_LEVEL_ONE;
		case 1:					return HEART_LEVEL_TWO;
		case 2:					return HEART_LEVEL_THREE;
		case 3:					return HEART_LEVEL_FOUR;
		// Level 4 is the highest level that gets its own color; level 5 goes to default.
		case 4:					return HEART_LEVEL_FIVE;
		// The default only breaks out of the switch, so control reaches the return after it; that
		// one return covers every unmatched level.
		default:				break;
		}

		// Reached for any level outside 0 to 4, such as -1, 5 or int.MaxValue.
		return HEART_LEVEL_ZERO;
	}

	/// <summary>
	/// Starts false; a mutable static like the other flags.
	/// </summary>
	public static bool HasNewTumblrURL = false;

	/// <summary>
	/// Starts true, unlike most flags in this class.
	/// </summary>
	public static bool s_isCoffeeEquip = true;
	/// <summary>
	/// PRIRORA.Security.SecureInt is a separate type, and the explicit cast shows it defines a
	/// conversion from int; what it does with the value is not stated here. Like
	/// s_shopSelectedIndex it starts at -1, which lies outside any zero-based array index and so
	/// cannot clash with a real one.
	/// </summary>
	public static PRIRORA.Security.SecureInt s_equipItemIndex = (PRIRORA.Security.SecureInt)(-1);
	/// <summary>
	/// Starts at -1; a plain int, unlike s_equipItemIndex above, so any code reads and writes it
	/// directly.
	/// </summary>
	public static int s_shopSelectedIndex = -1;
}

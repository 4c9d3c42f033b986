/// <summary>
/// Defines the knight for a three-army board whose tiles are named by a letter and a number. Init
/// marks the piece as a knight, and AssignInitialTile puts the objects named Knight1 to Knight3 on
/// fixed starting tiles chosen by name and army, then hands over to the base setup.
/// ComputeValidMoves reads the current tile's name and tries twelve letter/number offsets. Empty or
/// enemy-held targets become valid moves, while own-army targets become watched, protected pieces;
/// the knight is then flagged as a danger to any surviving king within radius 3. WillBeAbleToChess
/// repeats the same twelve offsets only to find the current player's king, and GetPosessionScore
/// gives the knight a fixed value of 3.
/// </summary>
public class Knight : Piece {

    //---------------------------------------------------
    // PUBLIC METHODS
    //---------------------------------------------------

    public Knight() {}

    protected override void Start(){
        base.Start();
    }

    public override void Init() {
        // type is assigned before base.Init, so it is already set when the shared setup runs.
        type = E_PieceType.Knight;

        base.Init();
    }

    protected override void AssignInitialTile() {
        // The starting tile depends on both the object name and the army. Any army other than
        // White or Black takes the final else branch, and a name outside Knight1 to Knight3 leaves
        // tile unchanged before the base call.
        if (name == "Knight1"){
            if (army == E_Army.White){
                tile = gameInfo.GetTile ("h1");
            }
            else if (army == E_Army.Black){
                tile = gameInfo.GetTile ("r21");
            }
            else {
                tile = gameInfo.GetTile ("c26");
            }
        }
        else if (name == "Knight2"){
            if (army == E_Army.White){
                tile = gameInfo.GetTile ("h3");
            }
            else if (army == E_Army.Black){
                tile = gameInfo.GetTile ("q20");
            }
            else {
                tile = gameInfo.GetTile ("d25");
            }
        }
        else if (name == "Knight3"){
            if (army == E_Army.White){
                tile = gameInfo.GetTile ("m2");
            }
            else if (army == E_Army.Black){
                tile = gameInfo.GetTile ("o28");
            }
            else {
                tile = gameInfo.GetTile ("a18");
            }
        }
        
        // Runs last, so tile already holds the knight's start when the base version executes.
        base.AssignInitialTile ();
    }

    protected override void Update() {
        base.Update();
    }

    public override void ComputeValidMoves() {
        Tile forwardLeft;
        Tile forwardRight;
        Tile backLeft;
        Tile backRight;
        Tile leftForward;
        Tile leftBack;
        Tile rightForward;
        Tile rightBack;

        //Split the tile's name into its letter and number parts
        char letter = tile.name[4];
        // The tile's name has four leading characters before the coordinate. Index 4 is the column
        // letter and the rest is the row, which may be several digits: a row part of "21" parses
        // to 21. int.Parse throws if that part is not numeric.
        string numberString = tile.name.Substring (5);
        int number = int.Parse (numberString);
        // Holding the letter as its character code lets offsets be added before casting back to
        // char. For example, 'h' (104) + 2 = 106 gives 'j'. Going below 'a' gives non-letter
        // characters, such as '_' for 'a' - 2.
        int letterInt = letter;

        // Compute forward left quarter knight square
        forwardLeft = gameInfo.GetTile (""+(char)(letterInt+2)+(number+4)); 
        // Each candidate name joins the shifted letter and the shifted row, so from h1 this offset
        // gives "j5". Offsets can also build names like "j-3". A candidate is used only when the
        // returned Tile tests true.
        if (forwardLeft) {
            // An empty tile or one held by another army is a legal destination, so plain moves and
            // captures both go through AddValidMove.
            if (!forwardLeft.piece || forwardLeft.piece.army != army) {
                AddValidMove (forwardLeft);
            }
            else if (forwardLeft.piece.army == army){
                piecesToWatch.Add(forwardLeft.piece);
                AddPotentialAttackMove (forwardLeft);

                //keep track of number of pieces protected
                if (forwardLeft.piece.type != E_PieceType.King){
                    protectedPieces += forwardLeft.piece.GetPosessionScore();
                }
            }
        }

        // Compute forward right quarter knight square
        forwardRight = gameInfo.GetTile (""+(char)(letterInt+2)+(number-4));
        // Same handling as the first candidate, with the row moved down by 4 instead of up.
        if (forwardRight) {
            if (!forwardRight.piece || forwardRight.piece.army != army) {
                AddValidMove (forwardRight);
            }
            else if (forwardRight.piece.army == army){
                piecesToWatch.Add(forwardRight.piece);
                AddPotentialAttackMove (forwardRight);

                //keep track of number of pieces protected
                if (forwardRight.piece.type != E_PieceType.King){
                    protectedPieces += forwardRight.piece.GetPosessionScore();
                }
            }
        }

        // Compute back left quarter knight square
        backLeft = gameInfo.GetTile (""+(char)(letterInt-2)+(number+4));
        // The back candidates subtract 2 from the letter. From h1 they give "f5" and "f-3".
        if (backLeft) {
            if (!backLeft.piece || backLeft.piece.army != army) {
                AddValidMove (backLeft);
            }
            else if (backLeft.piece.army == army){
                piecesToWatch.Add(backLeft.piece);
                AddPotentialAttackMove (backLeft);

                //keep track of number of pieces protected
                if (backLeft.piece.type != E_PieceType.King){
                    protectedPieces += backLeft.piece.GetPosessionScore();
                }
            }
        }

        // Compute back right quarter knight square
        backRight = gameInfo.GetTile (""+(char)(letterInt-2)+(number-4));
        if (backRight) {
            if (!backRight.piece || backRight.piece.army != army) {
                AddValidMove (backRight);
            }
            else if (backRight.piece.army == army){
                piecesToWatch.Add(backRight.piece);
                AddPotentialAttackMove (backRight);

                //keep track of number of pieces protected
                if (backRight.piece.type != E_PieceType.King){
                    protectedPieces += backRight.piece.GetPosessionScore();
                }
            }
        }

        // Compute left forward quarter knight square
        leftForward = gameInfo.GetTile (""+(char)(letterInt+3)+(number+1));
        // The next four candidates shift three letters and one row. From h1 these are "k2", "k0",
        // "e2" and "e0".
        if (leftForward) {
            if (!leftForward.piece || leftForward.piece.army != army) {
                AddValidMove (leftForward);
            }
            else if (leftForward.piece.army == army){
                piecesToWatch.Add(leftForward.piece);
                AddPotentialAttackMove (leftForward);

                //keep track of number of pieces protected
                if (leftForward.piece.type != E_PieceType.King){
                    protectedPieces += leftForward.piece.GetPosessionScore();
                }
            }
        }

        // Compute left back quarter knight square
        leftBack = gameInfo.GetTile (""+(char)(letter+3)+(number-1));
        // Uses letter rather than letterInt here, which gives the same sum because char arithmetic
        // promotes to int before the cast.
        if (leftBack) {
            if (!leftBack.piece || leftBack.piece.army != army) {
                AddValidMove (leftBack);
            }
            else if (leftBack.piece.army == army){
                piecesToWatch.Add(leftBack.piece);
                AddPotentialAttackMove (leftBack);

                //keep track of number of pieces protected
                if (leftBack.piece.type != E_PieceType.King){
                    protectedPieces += leftBack.piece.GetPosessionScore();
                }
            }
        }

        // Compute right forward quarter knight square
        rightForward = gameInfo.GetTile (""+(char)(letterInt-3)+(number+1));
        if (rightForward) {
            if (!rightForward.piece || rightForward.piece.army != army) {
                AddValidMove (rightForward);
            }
            else if (rightForward.piece.army == army){
                piecesToWatch.Add(rightForward.piece);
                AddPotentialAttackMove (rightForward);

                //keep track of number of pieces protected
                if (rightForward.piece.type != E_PieceType.King){
                    protectedPieces += rightForward.piece.GetPosessionScore();
                }
            }
        }

        // Compute right back quarter knight square
        rightBack = gameInfo.GetTile (""+(char)(letterInt-3)+(number-1));
        if (rightBack) {
            if (!rightBack.piece || rightBack.piece.army != army) {
                AddValidMove (rightBack);
            }
            else if (rightBack.piece.army == army){
                piecesToWatch.Add(rightBack.piece);
                AddPotentialAttackMove (rightBack);

                //keep track of number of pieces protected
                if (rightBack.piece.type != E_PieceType.King){
                    protectedPieces += rightBack.piece.GetPosessionScore();
                }
            }
        }

        // Compute forwardLeftAbove quarter knight square
        Tile forwardLeftAbove = gameInfo.GetTile (""+(char)(letterInt+1)+(number+5));
        // The last four candidates shift one letter and five rows. This completes twelve offsets
        // in all: (±2,±4), (±3,±1) and (±1,±5).
        if (forwardLeftAbove) {
            if (!forwardLeftAbove.piece || forwardLeftAbove.piece.army != army) {
                AddValidMove (forwardLeftAbove);
            }
            else if (forwardLeftAbove.piece.army == army){
                piecesToWatch.Add(forwardLeftAbove.piece);
                AddPotentialAttackMove (forwardLeftAbove);

                //keep track of number of pieces protected
                if (forwardLeftAbove.piece.type != E_PieceType.King){
                    protectedPieces += forwardLeftAbove.piece.GetPosessionScore();
                }
            }
        }

        // Compute forwardRightAbove quarter knight square
        Tile forwardRightAbove = gameInfo.GetTile (""+(char)(letterInt+1)+(number-5));
        // Row minus 5 from a low row gives a negative number, so a candidate such as "i-4" from h1
        // is only used if GetTile returns a tile that tests true.
        if (forwardRightAbove) {
            if (!forwardRightAbove.piece || forwardRightAbove.piece.army != army) {
                AddValidMove (forwardRightAbove);
            }
            else if (forwardRightAbove.piece.army == army){
                piecesToWatch.Add(forwardRightAbove.piece);
                AddPotentialAttackMove (forwardRightAbove);

                //keep track of number of pieces protected
                if (forwardRightAbove.piece.type != E_PieceType.King){
                    protectedPieces += forwardRightAbove.piece.GetPosessionScore();
                }
            }
        }

        // Compute backLeftAbove quarter knight square
        Tile backLeftAbove = gameInfo.GetTile (""+(char)(letterInt-1)+(number+5));
        if (backLeftAbove) {
            if (!backLeftAbove.piece || backLeftAbove.piece.army != army) {
                AddValidMove (backLeftAbove);
            }
            else if (backLeftAbove.piece.army == army){
                piecesToWatch.Add(backLeftAbove.piece);
                AddPotentialAttackMove (backLeftAbove);

                //keep track of number of pieces protected
                if (backLeftAbove.piece.type != E_PieceType.King){
                    protectedPieces += backLeftAbove.piece.GetPosessionScore();
                }
            }
        }

        // Compute backRightAbove quarter knight square
        Tile backRightAbove = gameInfo.GetTile (""+(char)(letterInt-1)+(number-5));
        if (backRightAbove) {
            if (!backRightAbove.piece || backRightAbove.piece.army != army) {
                AddValidMove (backRightAbove);
            }
            else if (backRightAbove.piece.army == army){
                piecesToWatch.Add(backRightAbove.piece);
                AddPotentialAttackMove (backRightAbove);

                //keep track of number of pieces protected
                if (backRightAbove.piece.type != E_PieceType.King){
                    protectedPieces += backRightAbove.piece.GetPosessionScore();
                }
            }
        }

        //-------------------------------------------
        // Threat Level Calculations for A.I.
        // Check if this piece is within radius of the king (endangering it)
        if ( gameInfo.eliminatedArmy != E_Army.White && tile.IsPieceWithinRadius(gameInfo.whiteKing, 3)){
            FlagAsPotentiallyDangerousForKing(E_Army.White);
        }
        // Same proximity test for the Black king, with the same radius.
        if ( gameInfo.eliminatedArmy != E_Army.Black && tile.IsPieceWithinRadius(gameInfo.blackKing, 3)){
            FlagAsPotentiallyDangerousForKing(E_Army.Black);
        }
        if ( gameInfo.eliminatedArmy != E_Army.Grey && tile.IsPieceWithinRadius(gameInfo.greyKing, 3)){
            FlagAsPotentiallyDangerousForKing(E_Army.Grey);
        }
    }

    /// <summary>
    /// Walks the same twelve offsets as ComputeValidMoves and returns true at the first one holding
    /// a piece whose tag is the current player plus "King". If GetCurrentPlayer() yields White, the
    /// tag sought is "WhiteKing". Only the tag is compared, not the army field.
    /// </summary>
    public override bool WillBeAbleToChess(){
        //Split the tile's name into its letter and number parts
        char letter = tile.name[4];
        string numberString = tile.name.Substring (5);
        // Parsed the same way as in ComputeValidMoves. letter stays a char, but adding an int
        // promotes it before the cast back.
        int number = int.Parse (numberString);

        // Compute forward left quarter knight square
        Tile forwardLeft = gameInfo.GetTile (""+(char)(letter+2)+(number+4));
        // A missing tile or an empty tile short-circuits the check before the tag is read.
        if ( forwardLeft && forwardLeft.piece && forwardLeft.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }

        // Compute forward right quarter knight square
        Tile forwardRight = gameInfo.GetTile (""+(char)(letter+2)+(number-4));
        if ( forwardRight && forwardRight.piece && forwardRight.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }

        // Compute back left quarter knight square
        Tile backLeft = gameInfo.GetTile (""+(char)(letter-2)+(number+4));
        if ( backLeft && backLeft.piece && backLeft.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }
        
        // Compute back right quarter knight square
        Tile backRight = gameInfo.GetTile (""+(char)(letter-2)+(number-4));
        if ( backRight && backRight.piece && backRight.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }
        
        // Compute left forward quarter knight square
        Tile leftForward = gameInfo.GetTile (""+(char)(letter+3)+(number+1));
        // Same three-letter, one-row shifts as in ComputeValidMoves, checked in the same order.
        if ( leftForward && leftForward.piece && leftForward.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }
        
        // Compute left back quarter knight square
        Tile leftBack = gameInfo.GetTile (""+(char)(letter+3)+(number-1));
        if ( leftBack && leftBack.piece && leftBack.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }
        
        // Compute right forward quarter knight square
        Tile rightForward = gameInfo.GetTile (""+(char)(letter-3)+(number+1));
        if ( rightForward && rightForward.piece && rightForward.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }
        
        // Compute right back quarter knight square
        Tile rightBack = gameInfo.GetTile (""+(char)(letter-3)+(number-1));
        if ( rightBack && rightBack.piece && rightBack.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }

        // Compute forwardLeftAbove quarter knight square
        Tile forwardLeftAbove = gameInfo.GetTile (""+(char)(letter+1)+(number+5));
        // The one-letter, five-row candidates are checked last.
        if ( forwardLeftAbove && forwardLeftAbove.piece && forwardLeftAbove.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }

        // Compute forwardRightAbove quarter knight square
        Tile forwardRightAbove = gameInfo.GetTile (""+(char)(letter+1)+(number-5));
        if ( forwardRightAbove && forwardRightAbove.piece && forwardRightAbove.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }

        // Compute backLeftAbove quarter knight square
        Tile backLeftAbove = gameInfo.GetTile (""+(char)(letter-1)+(number+5));
        if ( backLeftAbove && backLeftAbove.piece && backLeftAbove.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }

        // Compute backRightAbove quarter knight square
        Tile backRightAbove = gameInfo.GetTile (""+(char)(letter-1)+(number-5));
        if ( backRightAbove && backRightAbove.piece && backRightAbove.piece.gameObject.tag == gameInfo.GetCurrentPlayer()+"King"){
            return true;
        }

        // Reached only when none of the twelve candidates holds the current player's king.
        return false;
    }   

    /// <summary>
    /// A fixed value. When another knight covers this one, ComputeValidMoves adds this 3 to that
    /// knight's protectedPieces.
    /// </summary>
    public override int GetPosessionScore(){
        return 3;
    }
}
